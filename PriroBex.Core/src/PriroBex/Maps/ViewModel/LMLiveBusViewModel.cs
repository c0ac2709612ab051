using Evdevan.Maps.Model.Geom;

namespace PriroBex.Maps.ViewModel
{
    public class LMLiveBusViewModel : LMPoint
    {
        /// <summary>
        /// Inidicates the bus id
        /// </summary>
        public string BusId { get; set; }

        /// <summary>
        /// Here we can specify what map point (pin) this correspond to.
        /// </summary>
        public string PointId { get { return $"bus_{BusId}_{IsTimingOut}_{IsTimedOut}"; } }

        /// <summary>
        /// Is indicating the direction of the bus. 
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// Is this bus about to be declared timed out, then IsTimingOut is true.
        /// </summary>
        public bool IsTimingOut { get; set; }

        /// <summary>
        /// Indicates that this bus has timed out.
        /// </summary>
        public bool IsTimedOut { get; set; }
    }
}
