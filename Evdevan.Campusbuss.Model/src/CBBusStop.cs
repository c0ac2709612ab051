/*
 * Plain data holder for a bus stop: its id, names, campus, a list of coordinate values, departure
 * and arrival platform aliases, and three independent boolean start flags.
 */
using System.Collections.Generic;

namespace Evdevan.Campusbuss.Model
{
    public class CBBusStop
    {
        public int BusStopId { get; set; }
        public string BusStopName { get; set; }
        public string BusStopLocalityName { get; set; }
        public string BusStopCampus { get; set; }
        /// <summary>
        /// No length or ordering of the values is enforced here.
        /// </summary>
        public List<double> BusStopLocation { get; set; }
        public bool IsNorrkopingStart { get; set; }
        public bool IsVallaStart { get; set; }
        public bool IsUsStart { get; set; }
        public string BusStopDepPlatformAlias { get; set; }
        public string BusStopArrPlatformAlias { get; set; }
    }
}
