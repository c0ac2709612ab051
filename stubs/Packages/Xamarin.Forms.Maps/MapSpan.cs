// Stand-in for the Xamarin.Forms.Maps package: map positions and regions.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public Position(double latitude, double longitude)
        {
            // Stored unclamped; Xamarin.Forms clamps latitude to ±90 and longitude to ±180.
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class MapSpan
    {
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }
    }
}
