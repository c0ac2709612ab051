namespace Evdevan.Ostgo.Model
{
    public class OstgoRealTimeInfo
    {
        public OstgoPlace NewDepPoint { get; set; }
        public OstgoPlace NewArrPoint { get; set; }
        /// <summary>
        /// In minutes
        /// </summary>
        public int DepTimeDeviation { get; set; }
        public int DepDeviationAffect { get; set; }
        /// <summary>
        /// In minutes
        /// </summary>
        public int ArrTimeDeviation { get; set; }
        // Represents the what the realtime affects. In the future it could be anything. For now only 2 or 0 (null) probably. 
        // A value of 2 means it affects routelink and line. Probably more of these values but have not seen one yet.
        public int ArrDeviationAffect { get; set; }
        public bool Canceled { get; set; }
    }
}
