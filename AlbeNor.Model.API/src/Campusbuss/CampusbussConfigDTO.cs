/*
 * Carries configuration for one bus line: its numeric id, the known stops as BusStopDTO from the
 * CampusbussV2 namespace, URL format strings for finding stops, listing a line's stops and
 * fetching departures, and paired Sv and En link strings.
 */
using System.Collections.Generic;
using AlbeNor.Model.API.CampusbussV2;

namespace AlbeNor.Model.API.Campusbuss
{
    public class CampusbussConfigDTO
    {
        public int BusLineId { get; set; }
        public List<BusStopDTO> BusStops { get; set; }
        public string OstgoDeparturesUrlFormat { get; set; }
        public string OstgoFindUrlFormat { get; set; }
        public string OstgoGetLineStopsUrlFormat { get; set; }
        public string WwwOstgoLine73InfoSv { get; set; }
        public string WwwOstgoLine73InfoEn { get; set; }
        public string WwwOstgoBuyTicketsInfoSv { get; set; }
        public string WwwOstgoBuyTicketsInfoEn { get; set; }
        public string WwwCampusbussReadMoreSv { get; set; }
        public string WwwCampusbussReadMoreEn { get; set; }
    }
}
