/*
 * Event data for a visible region change: latitude, longitude and zoom level, as passed to
 * OnVisibleRegionChanged. The private setters make it read-only after construction.
 */
using System;

namespace PriroBex.Core.Presentation.Maps
{
    public class VisibleRegionChangedEventArgs : EventArgs
    {
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public double ZoomLevel { get; private set; }

        public VisibleRegionChangedEventArgs(double latitude, double longitude, double zoomLevel)
        {
            Latitude = latitude;
            Longitude = longitude;
            ZoomLevel = zoomLevel;
        }
    }
}
