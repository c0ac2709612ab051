namespace PriroBex.Core.Model
{
    /// <Summary>
    /// All buses, including current position, status etc, if they haven't timed out.
    /// 
    /// If the bus has timed out, it has no information except id, goingTo, startIn and startTime.
    /// </Summary>
    public class LiveBus
    {
        public string BusId { get; set; }
        public string GoingTo { get; set; }
        public string LastSeen { get; set; }
        public long? LastSeenDiff { get; set; }
        public bool IsTimingOut { get; set; } = false;
        public bool IsTimedOut { get; set; } = false;
        public LiveBusLocation Location { get; set; }
        public string StartIn { get; set; }
        public string StartTime { get; set; }
    }

    public class LiveBusLocation
    {
        public double Accuracy { get; set; }
        // 0 to 359, 0=North and increases towards right
        public double Bearing { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
    }
}
