/*
 * Settings for the bus page: a line id, a stop list, URL format strings and Sv/En text pairs, with
 * one lookup that finds a stop by its id.
 */
using System.Linq;
using System.Collections.Generic;

namespace PriroBex.Core.Model
{
    /// <Summary>
    /// Configuration values for the Campusbuss page, like time tables, lists and HTML content.
    /// </Summary>
    public class CampusbussConfig : ExpiringServerObject
    {
        public int BusLineId { get; set; }

        public List<CampusbussStop> BusStops { get; set; }

        public string OstgoDeparturesUrlFormat { get; set; }

        public string OstgoFindUrlFormat { get; set; }

        public string OstgoGetLineStopsUrlFormat { get; set; }

        public string WwwOstgoLine73InfoSv { get; set; }
        public string WwwOstgoLine73InfoEn { get; set; }

        public string WwwOstgoBuyTicketsInfoSv { get; set; }
        public string WwwOstgoBuyTicketsInfoEn { get; set; }

        public string WwwCampusbussReadMoreSv { get; set; }
        public string WwwCampusbussReadMoreEn { get; set; }

        public CampusbussStop BusStopWithId(int id)
        {
            // Returns the first stop whose BusStopId matches, so later duplicates are never found;
            // gives null when BusStops is null or no stop matches, so callers must check.
            return BusStops?.FirstOrDefault(b => b.BusStopId == id);
        }
    }
}
