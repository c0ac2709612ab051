using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoRouteLink
    {
        /// <summary>
        /// Possibly deprecated. A lot of routelinks do not have this.
        /// Is also always the same as Duration in the APIs I have used.
        /// </summary>
        public int Accessibility { get; set; }

        public string ArrDateTime { get; set; }

        public bool ArrIsTimingPoint { get; set; }

        public bool CallTrip { get; set; } //Pretty sure whether it call driven (random stops) or not

        public string DepDateTime { get; set; }

        public bool DepIsTimingPoint { get; set; } //Whether the first node is a timing point. True if the bus is suppose to stop at this node

        /// <summary>
        /// Official deviation note about this current route link (Such as bus taking a different route than usual). This is probably not realtime data about whether the deviation is active.
        /// </summary>
        public List<OstgoDeviation> Deviations { get; set; }

        public int Duration { get; set; }

        public OstgoPlace From { get; set; }

        public OstgoLine Line { get; set; }

        /// <summary>
        /// Realtime data objects like deviations, whether line is canceled.
        /// </summary>
        public OstgoRealTime RealTime { get; set; }

        public string RouteLinkKey { get; set; }

        public OstgoPlace To { get; set; }
    }
}
