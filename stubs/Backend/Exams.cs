// Stand-in for the app proxy's exam endpoints (tal/v1 and tal/v2): search, today's and my exams, notifications,
// registration and pre-booking, computer loans and exam aids, on the seed's exams and the student's state in memory.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

static class Exams
{
    // The seed's dates (yyyy-MM-dd) in the exam service's format, yyyyMMdd.
    static JsonNode Compact(string key) =>
        JsonNode.Parse(Regex.Replace(Store.Seed[key]!.ToJsonString(), @"""(\d{4})-(\d\d)-(\d\d)""", "\"$1$2$3\""))!;

    static readonly List<JsonObject> All = Compact("exams").AsArray().Select(e => e!.AsObject()).ToList();
    static readonly JsonArray Semesters = Compact("specialNeedSemesters").AsArray();
    static readonly JsonObject Student = Store.Seed["examStudent"]!.AsObject();
    static readonly HashSet<string> Courses = Student["courses"]!.AsArray().Select(c => (string)c!).ToHashSet();
    static readonly HashSet<int> Booked = Ids(Student["booked"]), Loans = Ids(Student["computerLoans"]), PreBooked = new();
    static readonly Dictionary<int, int[]> Saved = Student["savedSpecialNeeds"]!.AsObject()
        .ToDictionary(s => int.Parse(s.Key), s => Ids(s.Value).ToArray());

    static HashSet<int> Ids(JsonNode? ids) => ids!.AsArray().Select(i => (int)i!).ToHashSet();
    static string Today => DateTime.Today.ToString("yyyyMMdd");
    static string S(JsonObject e, string key) => (string?)e[key] ?? "";
    static int Id(JsonObject e) => (int)e["EVENTID"]!;
    static int N(JsonObject e, string key) => (int?)e[key] ?? 0;
    static bool Cancelled(JsonObject e) => (bool?)e["isCancelled"] == true;
    static bool Early(JsonObject e) => string.CompareOrdinal(Today, S(e, "STARTDATE")) < 0;
    static bool Late(JsonObject e) => string.CompareOrdinal(Today, S(e, "ENDDATE")) > 0;
    static bool Open(JsonObject e) => !Cancelled(e) && !Early(e) && !Late(e);
    static bool Full(JsonObject e) => N(e, "taken") + (Booked.Contains(Id(e)) ? 1 : 0) >= N(e, "MAXNUMBER");
    static bool Mine(JsonObject e) => Booked.Contains(Id(e)) || PreBooked.Contains(Id(e));
    static IEnumerable<JsonObject> SameTest(JsonObject e) =>
        All.Where(x => x != e && S(x, "COURSECODE") == S(e, "COURSECODE") && S(x, "TESTCODE") == S(e, "TESTCODE"));

    // The aids of the terms the exam's date falls in.
    static int[] Possible(JsonObject e) => Semesters.Select(s => s!.AsObject())
        .Where(s => string.CompareOrdinal(S(s, "STARTDATE"), S(e, "DATUM")) <= 0 && string.CompareOrdinal(S(e, "DATUM"), S(s, "ENDDATE")) <= 0)
        .SelectMany(s => s["SpecialNeeds"]!.AsArray().Select(n => (int)n!["SPECIALNEEDSTUDENTID"]!)).ToArray();

    static IEnumerable<JsonObject> Suggested() =>
        All.Where(e => Courses.Contains(S(e, "COURSECODE")) && !Mine(e) && !Cancelled(e) && !Late(e));

    // TALExamDTO: the exam with what it is today and, when signed in, what the student has of it.
    static JsonObject Dto(JsonObject e, bool signedIn = true)
    {
        var id = Id(e);
        var dto = e.DeepClone().AsObject();
        dto["IsBookable"] = Open(e);
        dto["IsUnbookable"] = Open(e);
        dto["isBookableInFuture"] = !Cancelled(e) && Early(e);
        dto["IsCachable"] = true;
        dto["ShowRequestComputer"] = N(e, "computers") > 0;
        dto["CanRequestComputer"] = N(e, "computers") > 0 && Open(e);
        if (signedIn)
        {
            dto["isPnrBooked"] = Booked.Contains(id);
            dto["IsPnrRequestingComputer"] = Loans.Contains(id);
            dto["PnrPossibleSpecialNeedStudentIdResult"] = JsonSerializer.SerializeToNode(Possible(e));
            dto["PnrSavedSpecialNeedStudentIdResult"] = JsonSerializer.SerializeToNode(Saved.GetValueOrDefault(id, []));
        }
        return dto;
    }

    static List<JsonObject> Dtos(IEnumerable<JsonObject> exams, bool signedIn = true) => exams.Select(e => Dto(e, signedIn)).ToList();

    static object Locked(Func<object> answer)
    {
        lock (All)
        {
            return answer();
        }
    }

    static object Search(HttpRequest request, bool signedIn) => Locked(() =>
    {
        string? Q(string key) => request.Query[key].FirstOrDefault() is { Length: > 0 } value ? value : null;
        var city = Store.Seed["config"]!["TalConfig"]!["Localities"]!.AsArray().FirstOrDefault(l => (string?)l!["KOD"] == Q("locality"))?["BENAMNS"];
        var hits = All.Where(e => (Q("courseCode") == null || S(e, "COURSECODE").Contains(Q("courseCode")!, StringComparison.OrdinalIgnoreCase))
            && (Q("locality") == null || S(e, "LOCALITY") == (string?)city) && (Q("date") ?? S(e, "DATUM")) == S(e, "DATUM")
            && (Q("department") ?? S(e, "KURSINST")) == S(e, "KURSINST") && (Q("faculty") ?? S(e, "KURSFAKULTET")) == S(e, "KURSFAKULTET"))
            .OrderBy(e => S(e, "DATUM")).ThenBy(e => S(e, "COURSECODE")).ToList();
        int offset = int.TryParse(Q("offset"), out var o) ? o : 0, limit = int.TryParse(Q("limit"), out var l) ? l : 20;
        return Store.G(Dtos(hits.Skip(offset).Take(limit), signedIn), null!, offset, limit, hits.Count);
    });

    static object TodaysExams(bool signedIn) => Locked(() => Store.G(Dtos(All.Where(e => S(e, "DATUM") == Today), signedIn), null!));

    // G<TALExamDTO,R> with the exam after the action.
    static object Result(JsonObject? e, object customResult) => Store.G(e == null ? [] : Dtos([e]), customResult);

    public static void Map(RouteGroupBuilder api, RouteGroupBuilder authApi)
    {
        api.MapGet("/tal/v2/exams/anonymous_search", (HttpRequest request) => Search(request, false));
        api.MapGet("/tal/v2/exams/today/anonymous", () => TodaysExams(false));
        authApi.MapGet("/tal/v2/exams/search", (HttpRequest request) => Search(request, true));
        authApi.MapGet("/tal/v2/exams/today", () => TodaysExams(true));
        authApi.MapGet("/tal/v2/exams/my", () => Locked(() => new
        {
            BookedExams = Dtos(All.Where(e => Booked.Contains(Id(e)))),
            SuggestedExams = Dtos(Suggested()),
            PreBookings = Dtos(All.Where(e => PreBooked.Contains(Id(e))))
        }));
        // Suggested exams whose registration closes within a week.
        authApi.MapGet("/tal/v2/exams/notifications", () => Locked(() => Store.G(Dtos(Suggested()
            .Where(e => Open(e) && string.CompareOrdinal(S(e, "ENDDATE"), DateTime.Today.AddDays(7).ToString("yyyyMMdd")) <= 0)), null!)));

        authApi.MapPost("/tal/v2/exams/{id:int}/book", (int id) => Locked(() =>
        {
            var e = All.FirstOrDefault(x => Id(x) == id);
            var limiting = e == null ? [] : SameTest(e).Where(x => Booked.Contains(Id(x))).ToList();
            var code = e == null ? "ErrorExaminationDoesNotExist" : Cancelled(e) ? "ErrorExaminationIsCancelled"
                : Booked.Contains(id) ? "ErrorAlreadyBooked" : PreBooked.Contains(id) ? "ErrorAlreadyPrebooked"
                : Early(e) ? "ErrorExaminationIsToEarlyForBooking" : Late(e) ? "ErrorExaminationIsToLateforBooking"
                : !Courses.Contains(S(e, "COURSECODE")) ? "ConfirmPreBookNotRegisteredStudent"
                : limiting.Count > 0 ? "ErrorBookedLimited" : Full(e) ? "ErrorBookedMaxPlats" : "DoneBookedStudent";
            if (code == "DoneBookedStudent")
            {
                Booked.Add(id);
            }
            return Result(e, new
            {
                BookingResultCode = code,
                Registered = e != null && Courses.Contains(S(e, "COURSECODE")),
                OtherExamSuggestions = code == "ErrorBookedMaxPlats" ? Dtos(SameTest(e!).Where(x => Open(x) && !Full(x))) : [],
                LimitingExams = code == "ErrorBookedLimited" ? Dtos(limiting) : []
            });
        }));
        authApi.MapPost("/tal/v2/exams/{id:int}/prebook", (int id, JsonObject booking) => Locked(() =>
        {
            var e = All.FirstOrDefault(x => Id(x) == id);
            var code = e == null ? "ErrorExaminationDoesNotExist" : Cancelled(e) ? "ErrorExaminationIsCancelled"
                : Booked.Contains(id) ? "ErrorAlreadyBooked" : PreBooked.Contains(id) ? "ErrorAlreadyPrebooked"
                : Late(e) ? "ErrorExaminationIsToLateforBooking"
                : (string?)booking["TalPreBookType"]?["Name"] switch
                {
                    "MaxPlats" => "DonePreBookedStudent",
                    "NotRegistered" => "DonePreBookedNotRegisteredStudent",
                    "MissingPrerequisites" => "DonePreBookedMissingPrerequisitesStudent",
                    _ => "InternalError"
                };
            if (code.StartsWith("Done"))
            {
                PreBooked.Add(id);
            }
            return Result(e, new { BookingResultCode = code, Registered = e != null && Courses.Contains(S(e, "COURSECODE")) });
        }));
        authApi.MapPost("/tal/v2/exams/{id:int}/unbook", (int id) => Locked(() =>
        {
            var e = All.FirstOrDefault(x => Id(x) == id);
            var code = e == null ? "ErrorExaminationDoesNotExist" : Cancelled(e) ? "ErrorExaminationIsCancelled"
                : !Booked.Contains(id) ? "ErrorAlreadyUnbooked" : Late(e) ? "ErrorExaminationIsToLateforUnbooking" : "DoneUnbookedStudent";
            if (code == "DoneUnbookedStudent")
            {
                Booked.Remove(id);
                Loans.Remove(id);
                Saved.Remove(id);
            }
            return Result(e, new { UnbookingResultCode = code });
        }));
        authApi.MapPost("/tal/v2/exams/{id:int}/computerbook", (int id) => Locked(() =>
        {
            var e = All.FirstOrDefault(x => Id(x) == id);
            var code = e == null || !Mine(e) || N(e, "computers") == 0 || !Open(e) ? "ErrorBookedNotAllowed"
                : !Loans.Contains(id) && N(e, "computersTaken") >= N(e, "computers") ? "ErrorNoComputerAvailable" : "Ok";
            if (code == "Ok")
            {
                Loans.Add(id);
            }
            return Result(e, new { ComputerBookingResultCode = code });
        }));
        authApi.MapPost("/tal/v2/exams/{id:int}/computerunbook", (int id) => Locked(() =>
            Result(All.FirstOrDefault(x => Id(x) == id), new { ComputerUnbookingResultCode = Loans.Remove(id) ? "Ok" : "ErrorBookedNotAllowed" })));

        authApi.MapGet("/tal/v1/specialneedtermins", () => Store.G(Semesters, null!));
        authApi.MapPost("/tal/v1/exams/{id:int}/specialneeds", (int id, JsonObject aids) => Locked(() =>
        {
            var e = All.FirstOrDefault(x => Id(x) == id);
            var ids = aids["specialNeedsForExamination"]?.AsArray().Select(n => (int)n!["SPECIALNEEDSTUDENTID"]!).ToArray() ?? [];
            var possible = e == null ? [] : Possible(e);
            var code = e != null && Cancelled(e) ? "ErrorExaminationIsCancelled" : e == null || !Mine(e) ? "ErrorNoBooking"
                : Late(e) ? "ErrorExaminationIsClosedForBooking" : possible.Length == 0 ? "ErrorNoSpecialNeedsTimePeriod"
                : ids.All(possible.Contains) ? "Saved" : "WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved";
            if (code.StartsWith("Saved") || code.StartsWith("Warn"))
            {
                Saved[id] = ids.Where(possible.Contains).ToArray();
            }
            return Result(e, new { SaveExamSpecialNeedsResultCode = code });
        }));
    }
}
