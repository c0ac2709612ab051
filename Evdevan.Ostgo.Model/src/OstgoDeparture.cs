using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoDeparture
    {
        public List<OstgoDeviation> Deviations { get; set; }

        public bool IsTimingPoint { get; set; }

        public string JourneyDateTime { get; set; }

        public List<OstgoNote> FootNotes { get; set; }

        public bool IsWalk { get; set; }

        public string LineName { get; set; }

        public int LineNrReal { get; set; }

        public int LineTypeId { get; set; }

        public string LineTypeName { get; set; }

        public string OperatorName { get; set; }

        public int RunNo { get; set; }

        public string Towards { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public bool OgtPassed { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public string OgtDeviatedJourneyDateTime { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public string OgtRealtimeMode { get; set; }

        public string StopPointAliasFormatted { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14), replaced by OgtTimeUntilDepOrArr
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14), replaced by OgtTimeUntilDepOrArr")]
        public string OgtTimeUntilDeparture { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public string OgtTowardsPreformatted { get; set; }

        public OstgoRealTime RealTime { get; set; }

        public string RouteLinkKey { get; set; }

        public string OgtTimeUntilDepOrArr { get; set; }
    }
}
