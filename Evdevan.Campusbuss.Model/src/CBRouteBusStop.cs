/*
 * Extends the bus stop with route timing: planned and estimated times, delay, an exactness flag, a
 * time-info kind and a time-until-departure string.
 */
using System;

namespace Evdevan.Campusbuss.Model
{
    public class CBRouteBusStop : CBBusStop
    {
        public bool BusStopPlannedDateTimeIsExact { get; set; }

        public string PlannedDateTime { get; set; }
        public string EstimatedDateTime { get; set; }

        public int EstimatedDepartureDelay { get; set; }

        [Obsolete("Since 2018-03-14")]
        public bool HasGone { get; set; }

        public CBTimeInfoType TimeInfoType { get; set; }
        
        public string TimeUntilDeparture { get; set; }
    }
}
