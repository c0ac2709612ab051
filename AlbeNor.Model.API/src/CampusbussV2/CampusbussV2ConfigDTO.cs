/*
 * Holds configuration for known bus stops, a ShowNewCampusbussInfo flag with Sv and En texts for
 * that notice, and Sv and En links. It also holds Sv and En arrays of info messages and timetable
 * header texts.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.CampusbussV2
{
    public class CampusbussV2ConfigDTO
    {
        public List<BusStopDTO> BusStops { get; set; }
        public bool ShowNewCampusbussInfo { get; set; }
        public string NewCampusbussInfoSv { get; set; }
        public string NewCampusbussInfoEn { get; set; }
        public string WwwOstgoUrlSv { get; set; }
        public string WwwOstgoUrlEn { get; set; }
        public string WwwCampusbussReadMoreSv { get; set; }
        public string WwwCampusbussReadMoreEn { get; set; }
        public string[] CampusbussInfoMessagesSv { get; set; }
        public string[] CampusbussInfoMessagesEn { get; set; }
        public string[] TimeTableHeaderTextsSv { get; set; }
        public string[] TimeTableHeaderTextsEn { get; set; }
    }
}
