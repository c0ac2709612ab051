// Stand-in for the Xam.Plugin.Geolocator package (v3 API): the position comes from the setting PRIROBEX_POSITION ("lat,lon").
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Geolocator();

        class Geolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            // The fix has the accuracy asked for; with the setting unset no position is available.
            public Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token = null, bool includeHeading = false)
            {
                var setting = Environment.GetEnvironmentVariable("PRIROBEX_POSITION");
                if (string.IsNullOrEmpty(setting))
                {
                    return Task.FromException<Position>(new InvalidOperationException("Position unavailable: PRIROBEX_POSITION is not set"));
                }
                var parts = setting.Split(',');
                // The timeout and cancellation token are ignored here; the real plugin gives up
                // once the timeout passes.
                return Task.FromResult(new Position
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                    Accuracy = DesiredAccuracy,
                });
            }
        }
    }
}
