// Stand-in for the app proxy's campus-bus endpoints: buses driving the seed's route to and fro with the clock, and the
// timetable worked out from the route's stop minutes and each route's departures.
using System.Text.Json.Nodes;

static class Campusbuss
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapGet("/campusbuss/v2/buses", () =>
        {
            var now = DateTime.Now;
            var liveBuses = Store.Seed["buses"]!["fleet"]!.AsArray().Select(bus => LiveBus((string)bus!["Id"]!, now, (int)bus["Minute"]!)).ToList();
            return Store.G(new[] { new { LiveBuses = liveBuses } }, new { });
        });
        api.MapGet("/campusbuss/v2/timetable", () => Store.G(new[]
        {
            new
            {
                Routes = Store.Seed["timetable"]!.AsArray().Select(route => new
                {
                    Title = (string)route!["Title"]!,
                    Instances = route["Departures"]!.AsArray().Select(departure => new
                    {
                        Stops = Stops((bool)route["Reverse"]!).Select(stop =>
                        {
                            var time = TimeSpan.Parse((string)departure!).Add(TimeSpan.FromMinutes(stop.Minute));
                            return new { StopName = (string)stop.Stop["BusStopName"]!, StopTime = time.ToString(@"hh\:mm"), StopTimeSeeClosest = false, StopTimeHour = time.Hours, StopTimeMinute = time.Minutes };
                        })
                    })
                })
            }
        }, new { }));
    }

    // The route's stops (from the config's bus stops) with their minutes from the start, outbound or back.
    static List<(JsonNode Stop, double Minute)> Stops(bool reverse)
    {
        var stops = Store.Seed["config"]!["CampusbussV2Config"]!["BusStops"]!.AsArray();
        var route = Store.Seed["buses"]!["route"]!.AsArray()
            .Select(r => (Stop: stops.First(s => (int)s!["BusStopId"]! == (int)r!["BusStopId"]!)!, Minute: (double)r!["Minute"]!)).ToList();
        var last = route[^1].Minute;
        return reverse ? route.AsEnumerable().Reverse().Select(r => (r.Stop, last - r.Minute)).ToList() : route;
    }

    // Where a bus is now: it left the first stop `minute` minutes after midnight and drives the route out and back.
    static object LiveBus(string id, DateTime now, int minute)
    {
        var outbound = Stops(false);
        var trip = outbound[^1].Minute;
        var t = (now.TimeOfDay.TotalMinutes + 2 * trip - minute) % (2 * trip);
        var stops = t < trip ? outbound : Stops(true);
        t %= trip;
        var i = stops.FindLastIndex(s => s.Minute <= t);
        var (from, to) = (stops[i], stops[i + 1]);
        var f = (t - from.Minute) / (to.Minute - from.Minute);
        double Lat(JsonNode stop) => (double)stop["BusStopLocation"]![0]!;
        double Lon(JsonNode stop) => (double)stop["BusStopLocation"]![1]!;
        var latitude = Lat(from.Stop) + f * (Lat(to.Stop) - Lat(from.Stop));
        var north = (Lat(to.Stop) - Lat(from.Stop)) * 111_200;
        var east = (Lon(to.Stop) - Lon(from.Stop)) * 111_200 * Math.Cos(latitude * Math.PI / 180);
        return new
        {
            Id = id,
            GoingTo = (string)stops[^1].Stop["BusStopName"]!,
            LastSeen = now.ToString("HH:mm:ss"),
            LastSeenDiff = 0,
            IsTimingOut = false,
            IsTimedOut = false,
            Location = new
            {
                Accuracy = 10.0,
                Bearing = (Math.Atan2(east, north) * 180 / Math.PI + 360) % 360,
                Latitude = latitude,
                Longitude = Lon(from.Stop) + f * (Lon(to.Stop) - Lon(from.Stop)),
                Speed = Math.Sqrt(north * north + east * east) / ((to.Minute - from.Minute) * 60)
            },
            StartTime = now.AddMinutes(-t).ToString("HH:mm")
        };
    }
}
