/*
 * Holds one map point as latitude and longitude doubles.
 */
namespace Evdevan.Maps.Model.Geom
{
    public class LMPoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
