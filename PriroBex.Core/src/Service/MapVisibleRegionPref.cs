/*
 * Holds a saved map position, its latitude, longitude and zoom level, which user preferences store
 * as three separate keys.
 */
namespace PriroBex.Core.Service{
	public class MapVisibleRegionPref
	{
		public MapVisibleRegionPref(double latitude, double longitude, double zoomLevel)
		{
			Latitude = latitude;
			Longitude = longitude;
			ZoomLevel = zoomLevel;
		}

		public double Latitude {
			get;
			set;
		}

		public double Longitude {
			get;
			set;
		}

		public double ZoomLevel {
			get;
			set;
		}
	}
}
