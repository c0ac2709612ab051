/*
 * Event data for a user location update, carrying latitude and longitude; the private setters make
 * it read-only after construction.
 */
using System;

namespace PriroBex.Core.Presentation.Maps
{
    public class UserLocationChangedEventArgs : EventArgs
    {
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public UserLocationChangedEventArgs(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
