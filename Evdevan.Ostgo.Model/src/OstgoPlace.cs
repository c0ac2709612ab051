using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoPlace
    {
        public int FsType { get; set; }

        public int Id { get; set; }

        public List<double> Ll { get; set; }

        /// <summary>
        /// Possibly only returned for stops. Did not verify.
        /// </summary>
        public string OgtStopUrlSegment { get; set; }

        public string OgtType { get; set; }

        public string PlaceName { get; set; }

        /// <summary>
        /// Possibly only returned for stops. Did not verify.
        /// </summary>
        public OstgoPlaceStopPointData OgtStopPointData { get; set; }

    }
}
