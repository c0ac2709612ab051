/*
 * Describes one bus stop: its id, name, locality, campus, a list of coordinate values, three start
 * flags, and departure and arrival platform aliases.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.CampusbussV2
{
    public class BusStopDTO
    {
        public int BusStopId { get; set; }
        public string BusStopName { get; set; }
        public string BusStopLocalityName { get; set; }
        public string BusStopCampus { get; set; }
        public List<double> BusStopLocation { get; set; }
        public bool IsNorrkopingStart { get; set; }
        public bool IsVallaStart { get; set; }
        public bool IsUsStart { get; set; }
        public string BusStopDepPlatformAlias { get; set; }
        public string BusStopArrPlatformAlias { get; set; }
    }
}
