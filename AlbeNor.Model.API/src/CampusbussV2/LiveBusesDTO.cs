/*
 * Groups a sequence of LiveBusDTO entries in one object.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.CampusbussV2
{
    public class LiveBusesDTO
    {
        public IEnumerable<LiveBusDTO> LiveBuses { get; set; }
    }
}
