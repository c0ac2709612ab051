using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoDeviation
    {
        public List<OstgoDeviationScope> DeviationScopes { get; set; }

        public string PublicNote { get; set; }

        public string Header { get; set; }

        public string Details { get; set; }

        public string Summary { get; set; }

        /// <summary>
        /// Not generally used and only seems to be returned for a few. Not used by Ostgo much.
        /// </summary>
        public string ShortText { get; set; }

        public int Importance { get; set; }

        public int Influence { get; set; }

        public int Urgency { get; set; }
    }
}
