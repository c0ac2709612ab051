// Stand-in for the app proxy's study-room booking: the seed's rooms and bookings, kept in memory; hourly availability
// for the coming days is computed from the bookings, and bookings follow the rules of StudentRoomBookingConfig.
using System.Globalization;
using System.Text.Json.Nodes;

static class RoomBooking
{
    static readonly JsonObject Seed = Store.Seed["rooms"]!.AsObject(), Settings = Store.Seed["config"]!["StudentRoomBookingConfig"]!.AsObject();
    static readonly List<JsonNode> Rooms = Seed["rooms"]!.AsArray().Select(n => n!).ToList();
    static readonly List<Booking> Bookings = Seed["bookings"]!.AsArray().Select(b => new Booking((int)b!["BookingId"]!, (string)b["User"]!, (string)b["RoomExtId"]!,
        DateTime.Parse((string)b["Start"]!, CultureInfo.InvariantCulture), DateTime.Parse((string)b["End"]!, CultureInfo.InvariantCulture))).ToList();
    const string Format = "yyyy-MM-ddTHH:mm:sszzz";

    record Booking(int BookingId, string User, string RoomExtId, DateTime Start, DateTime End);

    record RoomQuery(string[]? Campuses, string[]? Buildings, string? DayFilter, int? StartHour, int? BookingLength, bool ShowEvenUnavailableRooms,
        bool ShowRoomsNearMe, double? ShowRoomsNearMeLat, double? ShowRoomsNearMeLon, int? Offset, int? Limit, string? Query);

    record BookingRequest(int? BookingId, string RoomExtId, string? StartDateTimeString, string? EndDateTimeString);

    static int Config(string name) => (int)(double)Settings[name]!;

    public static void Map(RouteGroupBuilder authApi)
    {
        authApi.MapPost("/studentroombooking/v1/roomsavailability", (HttpContext context, RoomQuery q) =>
        {
            var user = Store.User(context)!;
            IEnumerable<(JsonNode Room, double? Distance)> rooms;
            if (!string.IsNullOrWhiteSpace(q.Query))
                rooms = Rooms.Where(r => new[] { "Name", "Building", "Campus" }.Any(n => ((string)r[n]!).Contains(q.Query.Trim(), StringComparison.OrdinalIgnoreCase))).Select(r => (r, (double?)null));
            else if (q.ShowRoomsNearMe)
                rooms = Rooms.Select(r => (r, (double?)Distance(r, q.ShowRoomsNearMeLat ?? 0, q.ShowRoomsNearMeLon ?? 0))).Where(r => r.Item2 < 3000).OrderBy(r => r.Item2);
            else
                rooms = Rooms.Where(r => (q.Campuses ?? []).Contains((string)r["Campus"]!) || (q.Buildings ?? []).Contains((string)r["Building"]!)).Select(r => (r, (double?)null));
            lock (Bookings)
            {
                var found = rooms.Select(r => Room(r.Room, user, q, r.Distance)).Where(r => q.ShowEvenUnavailableRooms || !(bool)r["DoesNotMatchQuery"]!)
                    .OrderBy(r => (bool)r["DoesNotMatchQuery"]!).ToList();
                var code = q.ShowRoomsNearMe && found.Count == 0 ? "ErrorNoRoomsForLocationTooFarAway" : "Success";
                return Store.G(found.Skip(q.Offset ?? 0).Take(q.Limit ?? 20).ToList(), new { FindRoomsResultCode = code }, q.Offset ?? 0, q.Limit ?? 20, found.Count);
            }
        });
        authApi.MapGet("/studentroombooking/v1/roomavailability", (HttpContext context, string extId) =>
        {
            lock (Bookings)
                return Rooms.FirstOrDefault(r => (string)r["ExtId"]! == extId) is JsonNode room ? Results.Json(Room(room, Store.User(context)!)) : Results.NotFound();
        });
        authApi.MapGet("/studentroombooking/v1/bookings", (HttpContext context) =>
        {
            var user = Store.User(context)!;
            lock (Bookings)
                return Store.G(Bookings.Where(b => b.User == user && b.End > DateTime.Now).OrderBy(b => b.Start).Select(b => Dto(b, user)).ToList(), new { });
        });
        authApi.MapPost("/studentroombooking/v1/book", (HttpContext context, BookingRequest request) =>
        {
            var user = Store.User(context)!;
            lock (Bookings)
            {
                var start = DateTime.Parse(request.StartDateTimeString ?? "", CultureInfo.InvariantCulture);
                var end = DateTime.Parse(request.EndDateTimeString ?? "", CultureInfo.InvariantCulture);
                var old = Bookings.FirstOrDefault(b => b.BookingId == request.BookingId && b.User == user);
                var (code, sv, en) = BookingRule(user, request, old, start, end);
                var booking = old;
                if (code == "Success")
                {
                    Bookings.Remove(old!);
                    booking = new Booking(old?.BookingId ?? Bookings.Select(b => b.BookingId).DefaultIfEmpty().Max() + 1, user, request.RoomExtId, start, end);
                    Bookings.Add(booking);
                }
                return Store.G(booking == null ? [] : new[] { Dto(booking, user) }, new
                {
                    RoomExtId = request.RoomExtId, StartDateTimeString = start.ToString(Format), EndDateTimeString = end.ToString(Format),
                    Booking = booking == null ? null : Dto(booking, user), BookRoomResultCode = code, ErrorSv = sv, ErrorEn = en
                });
            }
        });
        authApi.MapPost("/studentroombooking/v1/unbook", (HttpContext context, BookingRequest request) =>
        {
            var user = Store.User(context)!;
            lock (Bookings)
            {
                var booking = Bookings.FirstOrDefault(b => b.BookingId == request.BookingId);
                var (code, sv, en) = booking == null ? ("ErrorBookingNotFound", "Bokningen finns inte.", "The booking does not exist.")
                    : booking.User != user ? ("ErrorNotAllowedBookingDoesNotBelongToUnbooker", "Bokningen är inte din.", "The booking is not yours.")
                    : booking.Start <= DateTime.Now ? ("ErrorTooLateToUnbook", "Bokningen har redan börjat.", "The booking has already started.")
                    : ("Success", null, null);
                if (code == "Success")
                    Bookings.Remove(booking!);
                return Store.G(booking == null ? [] : new[] { Dto(booking, user) }, new
                {
                    RoomExtId = request.RoomExtId, Booking = booking == null ? null : Dto(booking, user), UnbookRoomResultCode = code, ErrorSv = sv, ErrorEn = en
                });
            }
        });
    }

    // The first rule a booking breaks, as a BookRoomResultCode and its message, or Success.
    static (string, string?, string?) BookingRule(string user, BookingRequest request, Booking? old, DateTime start, DateTime end)
    {
        var room = Rooms.FirstOrDefault(r => (string)r["ExtId"]! == request.RoomExtId);
        var sameDay = Bookings.Where(b => b.User == user && b != old && b.Start.Date == start.Date).ToList();
        var maxHours = Config("MaxNumberOfBookedHoursPerDay");
        if (!Seed["users"]!.AsArray().Any(u => (string)u! == user))
            return ("ErrorUserNotFound", null, null);
        if (room == null)
            return ("ErrorRoomNotFound", "Rummet finns inte.", "The room does not exist.");
        if (room["BookableByStudents"] is JsonNode bookable && !(bool)bookable)
            return ("ErrorNotBookableByStudents", "Rummet kan inte bokas av studenter.", "Students cannot book this room.");
        if (request.BookingId != null && old == null)
            return ("ErrorGenericError", "Bokningen finns inte längre.", "The booking no longer exists.");
        if (start.Hour < Config("BookingNotBeforeHourOfDay"))
            return ("ErrorRoomNotBookableBefore7", $"Rummet kan inte bokas före {Config("BookingNotBeforeHourOfDay")}.", $"The room cannot be booked before {Config("BookingNotBeforeHourOfDay")}.");
        if (end > start.Date.AddHours(Config("BookingNotAfterHourOfDay")))
            return ("ErrorRoomNotBookableAfter22", $"Rummet kan inte bokas efter {Config("BookingNotAfterHourOfDay")}.", $"The room cannot be booked after {Config("BookingNotAfterHourOfDay")}.");
        if (start < DateTime.Now)
            return old == null ? ("ErrorTooLateToBook", "Tiden har redan passerat.", "The time has already passed.") : ("ErrorTooLateToRebook", "Tiden har redan passerat.", "The time has already passed.");
        if (start.Date > DateTime.Today.AddDays(Config("NumberOfForwardBookingDays")))
            return ("ErrorTooEarlyToBook14D", $"Du kan boka högst {Config("NumberOfForwardBookingDays")} dagar framåt.", $"You can book at most {Config("NumberOfForwardBookingDays")} days ahead.");
        if ((end - start).TotalHours > maxHours)
            return ("ErrorBookingShouldBeMax4H", $"En bokning får vara högst {maxHours} timmar.", $"A booking may be at most {maxHours} hours.");
        if (sameDay.Count >= Config("MaxNumberOfBookingsPerDay"))
            return ("ErrorReachedMax4Bookings", $"Du har redan {sameDay.Count} bokningar den dagen.", $"You already have {sameDay.Count} bookings that day.");
        if (sameDay.Sum(b => (b.End - b.Start).TotalHours) + (end - start).TotalHours > maxHours)
            return ("ErrorReachedMax4HBooked", $"Du får boka högst {maxHours} timmar per dag.", $"You may book at most {maxHours} hours a day.");
        if (Bookings.Any(b => b != old && b.RoomExtId == request.RoomExtId && b.Start < end && start < b.End))
            return ("ErrorGenericError", "Rummet är redan bokat den tiden.", "The room is already booked at that time.");
        return ("Success", null, null);
    }

    static JsonObject Dto(Booking b, string user) => new()
    {
        ["BookingId"] = b.BookingId, ["RoomExtId"] = b.RoomExtId, ["StartDateTimeString"] = b.Start.ToString(Format), ["EndDateTimeString"] = b.End.ToString(Format),
        ["Comment"] = "", ["Room"] = Room(Rooms.First(r => (string)r["ExtId"]! == b.RoomExtId), user)
    };

    // StudentRoomDTO with an hourly slot for each bookable hour of the coming days. A slot matches the query when it
    // is free and on the asked day, inside a free run of the asked length that starts at the asked hour (or at any hour).
    static JsonObject Room(JsonNode room, string user, RoomQuery? q = null, double? distance = null)
    {
        var dto = room.DeepClone().AsObject();
        var length = Math.Max(q?.BookingLength ?? 1, 1);
        var slots = Enumerable.Range(0, Config("NumberOfForwardBookingDays") + 1).Select(d => DateTime.Today.AddDays(d))
            .SelectMany(day => Enumerable.Range(Config("BookingNotBeforeHourOfDay"), Config("BookingNotAfterHourOfDay") - Config("BookingNotBeforeHourOfDay")).Select(h => day.AddHours(h)))
            .Select(start =>
            {
                var booked = Bookings.Where(b => b.RoomExtId == (string)room["ExtId"]! && b.Start < start.AddHours(1) && start < b.End).ToList();
                return (Start: start, Free: booked.Count == 0 && start > DateTime.Now, Mine: booked.Where(b => b.User == user).Select(b => b.BookingId).ToArray());
            }).ToList();
        var free = slots.Where(s => s.Free).Select(s => s.Start).ToHashSet();
        bool Fits(DateTime from) => Enumerable.Range(0, length).All(i => free.Contains(from.AddHours(i)));
        var matches = slots.Select(s => s.Free && (q?.DayFilter == null || s.Start.ToString("yyyy-MM-dd") == q.DayFilter) && (q?.StartHour is int h && h >= 0
            ? s.Start.Hour >= h && s.Start.Hour < h + length && Fits(s.Start.Date.AddHours(h))
            : Enumerable.Range(0, length).Any(i => Fits(s.Start.AddHours(-i))))).ToList();
        dto["Availabilities"] = new JsonArray(slots.Select((s, i) => (JsonNode)new JsonObject
        {
            ["StartDateTimeString"] = s.Start.ToString(Format), ["EndDateTimeString"] = s.Start.AddHours(1).ToString(Format),
            ["DaysToStartDate"] = (s.Start.Date - DateTime.Today).Days, ["Available"] = s.Free, ["BookedByMe"] = s.Mine.Length > 0,
            ["BookedByMeBookingIds"] = new JsonArray(s.Mine.Select(id => (JsonNode)id).ToArray()), ["DoesMatchQuery"] = matches[i]
        }).ToArray());
        dto["DoesNotMatchQuery"] = !matches.Contains(true);
        dto["DistanceToRequestor"] = distance;
        dto.Remove("BookableByStudents");
        return dto;
    }

    // Metres between the room and a position (equirectangular approximation, fine at campus scale).
    static double Distance(JsonNode room, double lat, double lon)
    {
        var dLat = ((double)room["Latitude"]! - lat) * Math.PI / 180;
        var dLon = ((double)room["Longitude"]! - lon) * Math.PI / 180 * Math.Cos(lat * Math.PI / 180);
        return 6371000 * Math.Sqrt(dLat * dLat + dLon * dLon);
    }
}
