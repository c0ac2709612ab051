/*
 * Holds one position reading: accuracy, bearing, latitude, longitude and speed, all doubles.
 */
namespace AlbeNor.Model.API.CampusbussV2
{
    public class LocationDTO
    {
        public double Accuracy { get; set; }
        public double Bearing { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
    }
}
