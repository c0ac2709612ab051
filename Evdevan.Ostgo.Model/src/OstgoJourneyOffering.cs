/*
 * Describes one journey offering: its start and end places, the list of route links travelled, and
 * error fields carried alongside them. Arrival, departure and travel time are kept as text, so
 * callers parse them, for example with OstgoConstants.DateTimeFormat.
 */
using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoJourneyOffering
    {
        public string Arrival { get; set; }

        public string Departure { get; set; }

        /// <summary>
        /// The error comes as a code, a text and a translation key held side by side.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorText { get; set; }

        public string ErrorTranslateKey { get; set; }

        public bool FirstRoutelinkHasBeenCut { get; set; }

        public int FirstSignificantRoutelinkIndex { get; set; }

        public bool LastRoutelinkHasBeenCut { get; set; }

        public int LastSignificantRoutelinkIndex { get; set; }

        /// <summary>
        /// Requested, returned and used places are separate properties, so each pair can hold
        /// different places.
        /// </summary>
        public OstgoPlace RequestedEndPlace { get; set; }

        public OstgoPlace RequestedStartPlace { get; set; }

        public OstgoPlace ReturnedEndPlace { get; set; }

        public OstgoPlace ReturnedStartPlace { get; set; }

        public List<OstgoRouteLink> Routelinks { get; set; }

        public string Switch { get; set; }

        public string TravelTime { get; set; }

        public OstgoPlace UsedEndPlace { get; set; }

        public OstgoPlace UsedStartPlace { get; set; }
    }
}
