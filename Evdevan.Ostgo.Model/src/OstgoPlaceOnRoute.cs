namespace Evdevan.Ostgo.Model
{
    /// <summary>
    /// OstgoAppService.GetJourney
    /// </summary>
    public class OstgoPlaceOnRoute : OstgoPlace
    {
        /// <summary>
        /// Datetime of the arrival to this node.
        /// </summary>
        public string ArrDateTime { get; set; }

        public bool ArrIsTimingPoint { get; set; } //Whether the node is a timing point. True if the bus is suppose to stop at this node

        /// <summary>
        /// Distance from previous Node in meters
        /// </summary>
        public  int Distance { get; set; }
    }
}
