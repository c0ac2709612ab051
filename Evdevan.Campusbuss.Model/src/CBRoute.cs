/*
 * Describes a route as an ordered list of stops and derives its start and end stops and times from
 * the first and last entries. Each derived getter reads BusStops again on every call, so changing
 * the list changes the results immediately. Each getter returns null when the list is null or
 * empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evdevan.Campusbuss.Model
{
    public class CBRoute
    {
        public List<CBRouteBusStop> BusStops { get; set; }

        /// <summary>
        /// For a route with one stop, StartBusStop and EndBusStop return the same object.
        /// </summary>
        public CBRouteBusStop StartBusStop
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.First();
                }
                return null;
            }
        }

        public CBRouteBusStop EndBusStop
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.Last();
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first stop's PlannedDateTime, which may itself be null even when stops
        /// exist.
        /// </summary>
        public string PlannedStartDateTime 
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.First().PlannedDateTime;
                }
                return null;
            }
        }

        public string PlannedEndDateTime
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.Last().PlannedDateTime;
                }
                return null;
            }
        }

        /// <summary>
        /// With stops [A, B, C], the start value comes from A and the end value from C.
        /// </summary>
        public string EstimatedStartDateTime
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.First().EstimatedDateTime;
                }
                return null;
            }
        }

        public string EstimatedEndDateTime
        {
            get
            {
                if (BusStops != null && BusStops.Count > 0)
                {
                    return BusStops.Last().EstimatedDateTime;
                }
                return null;
            }
        }
    }
}
