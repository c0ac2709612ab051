using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
	public class CampusbussStop
	{
		public string BusStopArrPlatformAlias { get; set; }

		public string BusStopCampus { get; set; }

        public string BusStopDepPlatformAlias { get; set; }

        public int BusStopId { get; set; }

		public string BusStopLocalityName { get; set; }

		public double BusStopLocationLat { get; set; }

		public double BusStopLocationLon { get; set; }

		public string BusStopName { get; set; }

        /// <summary>
        /// If true, this bus stop is one of the primary start stops for travelling up to the
        /// campus areas. Currently: Universitet, Vallfarten, VTI and Mjärdevi.
        /// </summary>
        public bool IsVallaStart { get; set; }

        /// <summary>
        /// If true, this bus stop is one of the primary start stops for travelling up to the
        /// campus areas. Currently: C-huset, US and Skalvsgård.
        /// </summary>
        public bool IsUsStart { get; set; }

        /// <summary>
        /// If true, this bus stop is one of the primary start stops for travelling up to the
        /// campus areas. NYI.
        /// </summary>
        public bool IsNorrkopingStart { get; set; }
	}

    public class CampusbussDeparture
    {
        public string RouteId { get; set; } // ~561076
        public int BusLineId { get; set; } // 73

        public string BusLineName { get; set; } // "Linjenamn" in the normal API, NOT the name of the route,
                                                // but the number of the line, 73/70/72/Orange.

        public int BusStopId { get; set; }

        public string BusStopName { get; set; } // "US", "Valla", "Universitet", ...

        public string BusStopTrack { get; set; } // "C1", "D1", ...

        public string LastStopOrDirection { get; set; } // "Motala", "Folkungavallen", ...
                                                        // Used in normal API.

        public DateTime? PlannedDateTime { get; set; }

        public bool BusStopPlannedDateTimeIsExact { get; set; }

        public DateTime? EstimatedDateTime { get; set; }

        public int EstimatedDepartureDelay { get; set; }

        public bool HasGone { get; set; }

        public List<CampusbussTrafficInformation> TrafficInformation { get; set; }

        public string TimeUntilDepOrArr { get; set; }
    }

    public class RouteInformation
    {
        public List<RouteCampusbussStop> BusStops { get; set; }

        public RouteCampusbussStop StartBusStop
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.First() :
                    null;
            }
        }

        public RouteCampusbussStop EndBusStop
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.Last() :
                    null;
            }
        }

        public DateTime? PlannedStartDateTime
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.First().PlannedDateTime :
                    null;
            }
        }

        public DateTime? PlannedEndDateTime
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.Last().PlannedDateTime :
                    null;
            }
        }

        public DateTime? EstimatedStartDateTime
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.First().EstimatedDateTime :
                    null;
            }
        }

        public DateTime? EstimatedEndDateTime
        {
            get
            {
                return (BusStops != null && BusStops.Count > 0) ?
                    BusStops.Last().EstimatedDateTime :
                    null;
            }
        }
    }

    public class RouteCampusbussStop : CampusbussStop
    {
        public DateTime? PlannedDateTime { get; set; }

        public bool BusStopPlannedDateTimeIsExact { get; set; }

        public DateTime? EstimatedDateTime { get; set; }

        public int EstimatedDepartureDelay { get; set; }

        public bool HasGone { get; set; }

        public string TimeUntilDeparture { get; set; }
    }

    public class CampusbussTrafficInformation
    {
        public string Summary { get; set; }

        public string Details { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        /// <Summary>
        /// This doesn't match From and To!
        /// </Summary>
        public override bool Equals(object obj)
        {
            var other = obj as CampusbussTrafficInformation;

            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            return string.Equals(Summary, other.Summary) && string.Equals(Details, other.Details);
        }

        public override int GetHashCode()
        {
            return ((Summary != null ? Summary.GetHashCode() : string.Empty.GetHashCode()) * 31)
                + (Details != null ? Details.GetHashCode() : string.Empty.GetHashCode());
        }
    }
}
