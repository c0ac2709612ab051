/*
 * Plain data holder for one departure: planned and estimated times, delay, time-info kind, stop
 * and line identity, and attached traffic notices.
 */
using System;
using System.Collections.Generic;

namespace Evdevan.Campusbuss.Model
{
    public class CBDeparture
    {
        public string RouteId { get; set; }

        /// <summary>
        /// Times are kept as strings, and this class neither checks nor parses their format.
        /// </summary>
        public string PlannedDateTime { get; set; }
        public string EstimatedDateTime { get; set; }

        public int EstimatedDepartureDelay { get; set; }

        [Obsolete("Since 2018-03-14")]
        public bool HasGone { get; set; }

        public CBTimeInfoType TimeInfoType { get; set; }
        public string TimeUntilDepOrArr { get; set; }

        public int BusStopId { get; set; }
        public string BusStopName { get; set; }
        public string BusStopTrack { get; set; }
        
        public bool BusStopPlannedDateTimeIsExact { get; set; }

        public string BusLineName { get; set; }
        public int BusLineId { get; set; }

        public string LastStopOrDirection { get; set; }

        /// <summary>
        /// Stays null until set, and each entry carries its own summary, details and periods.
        /// </summary>
        public List<CBTrafficInformation> TrafficInformation { get; set; }
    }
}
