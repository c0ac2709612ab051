/*
 * Groups the two kinds of log items into one object, and each item carries its own timestamp from
 * the shared base.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.Log
{
    public class LogContainerDTO
    {
        public List<LogRequestItemDTO> LogRequestItems { get; set; }
        public List<LogLocationItemDTO> LogLocationItems { get; set; }
    }
}
