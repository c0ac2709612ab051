/*
 * Describes one live bus: id, destination, last-seen time as text with a nullable numeric
 * difference, two timeout flags, a location and start fields.
 */
namespace AlbeNor.Model.API.CampusbussV2
{
    public class LiveBusDTO
    {
        public string Id { get; set; }
        public string GoingTo { get; set; }
        public string LastSeen { get; set; }
        public long? LastSeenDiff { get; set; }
        public bool IsTimingOut { get; set; }
        public bool IsTimedOut { get; set; }
        public LocationDTO Location { get; set; }
        public string StartIn { get; set; }
        public string StartTime { get; set; }
    }
}
