/*
 * Nests a timetable as routes, each with a title and a sequence of instances, and each instance is
 * a sequence of stops. A stop keeps its time both as text and as hour and minute integers, plus a
 * StopTimeSeeClosest flag.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.CampusbussV2
{
    public class TimeTableDTO
    {
        public IEnumerable<TimeTableRouteDTO> Routes { get; set; }
    }

    public class TimeTableRouteDTO
    {
        public string Title { get; set; }
        public IEnumerable<TimeTableRouteInstanceDTO> Instances { get; set; }
    }

    public class TimeTableRouteInstanceDTO
    {
        public IEnumerable<TimeTableRouteInstanceStopDTO> Stops { get; set; }
    }

    public class TimeTableRouteInstanceStopDTO
    {
        public string StopName { get; set; }
        public string StopTime { get; set; }
        public bool StopTimeSeeClosest { get; set; }
        public int StopTimeHour { get; set; }
        public int StopTimeMinute { get; set; }
    }
}
