/*
 * Top-level departures result: departures held as a list of lists of groups, plus a flat list of
 * deviation messages, a sort order and a version number.
 */
using System.Collections.Generic;

namespace Evdevan.Ostgo.Model
{
    public class OstgoDepartures
    {
        public List<OstgoDepartureDeviation> allDeviations { get; set; }

        public List<List<OstgoDepartureGroup>> groups { get; set; }

        public string sortOrder { get; set; }

        public int versionNumber { get; set; }
    }
}
