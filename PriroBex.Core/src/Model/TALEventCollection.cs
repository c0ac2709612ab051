/*
 * One batch of events plus HasMore; Events is null until assigned.
 */
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    public class TALEventCollection
    {
        public List<TALEvent> Events { get; set; }
        public bool HasMore { get; set; }
        public TALEventCollection ()
        {
        }
    }
}
