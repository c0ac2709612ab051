using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoLineStop
    {
        public OstgoPlace Place { get; set; }

        public string DepDateTime { get; set; }

        public bool DepIsTimingPoint { get; set; }

        public List<OstgoRealTimeInfo> RealTime { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public string OgtDeviatedJourneyDateTime { get; set; }

        public string OgtTimeUntilDeparture { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public string OgtRealtimeMode { get; set; }

        /// <summary>
        /// Is not returned anymore by OGT Rest API (2018-03-14)
        /// </summary>
        [System.Obsolete("Is not returned anymore by OGT Rest API (2018-03-14)")]
        public bool OgtDepartured { get; set; }
    }
}
