// Stand-in for the app proxy's schedule endpoints and the schedule proxy's iCal feed: the seed's course events and
// student groups, each student's saved criteria in memory, and the timetable built from them for the coming weeks.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

static class Schedule
{
    static readonly JsonObject Seed = Store.Seed["schedule"]!.AsObject();
    static readonly List<JsonNode> Courses = Seed["courseEvents"]!.AsArray().Select(n => n!).ToList(), Groups = Seed["studentGroups"]!.AsArray().Select(n => n!).ToList();
    // Student -> saved criteria, and -> the key of the schedule's subscription address.
    static readonly ConcurrentDictionary<string, JsonArray> Criteria = new();
    static readonly ConcurrentDictionary<string, string> Keys = new();

    public static void Map(WebApplication app, RouteGroupBuilder authApi)
    {
        authApi.MapGet("/schedule/v1/courseEventsAndStudentGroups", (HttpContext context) => Mine(Store.User(context)!));
        authApi.MapPost("/schedule/v1/mycriteria", (HttpContext context, JsonObject body) =>
        {
            var user = Store.User(context)!;
            Criteria[user] = body["Criteria"] as JsonArray ?? new JsonArray();
            return Mine(user);
        });
        authApi.MapGet("/schedule/v1/courseEvents/search", (string? searchTerm, int? offset, int? limit) =>
            Page(Courses.Where(c => Matches(c, searchTerm, "CourseCode", "CourseNameSv", "CourseNameEn")).OrderBy(c => (string?)c["CourseCode"])
                .Select(c => new[] { Course(c, true) }), offset, limit));
        authApi.MapGet("/schedule/v1/studentGroups/search", (string? searchTerm, int? offset, int? limit) =>
            Page(Groups.Where(g => !(bool)g["IsSubGroup"]! && Matches(g, searchTerm, "GroupCode", "GroupNameSv", "GroupNameEn")).OrderBy(g => (string?)g["GroupCode"])
                .Select(g => new[] { g }.Concat(Children(g)).Select(Group).ToArray()), offset, limit));
        authApi.MapGet("/schedule/v1/myscheduleurl", (HttpContext context) =>
            new { ScheduleUrl = Keys.GetOrAdd(Store.User(context)!, _ => Convert.ToHexString(RandomNumberGenerator.GetBytes(16))) });
        authApi.MapGet("/schedule/v1/schedule", (HttpContext context) => Store.G(Events(Store.User(context)!).Where(e => e.End > DateTime.Now).Select(e => new
        {
            Start = e.Start.ToString("yyyy-MM-ddTHH:mm:sszzz"), End = e.End.ToString("yyyy-MM-ddTHH:mm:sszzz"), e.Summary, e.Location, e.Description
        }).ToList(), new { }));
        app.MapGet("/api/scheduleproxy/v1/ical/{key}", (string key) =>
        {
            var user = Keys.FirstOrDefault(k => k.Value == key).Key;
            if (user == null)
                return Results.NotFound();
            var ics = new StringBuilder("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//stand-in//schedule//EN\r\n");
            foreach (var e in Events(user))
                ics.Append($"BEGIN:VEVENT\r\nUID:{e.Uid}\r\nDTSTART:{e.Start.ToUniversalTime():yyyyMMdd'T'HHmmss'Z'}\r\nDTEND:{e.End.ToUniversalTime():yyyyMMdd'T'HHmmss'Z'}\r\n"
                    + $"SUMMARY:{e.Summary}\r\nLOCATION:{e.Location}\r\nDESCRIPTION:{e.Description}\r\nEND:VEVENT\r\n");
            return Results.Text(ics.Append("END:VCALENDAR\r\n").ToString(), "text/calendar");
        }).RequireHost("schedule-proxy.example");
    }

    static JsonArray Saved(string user) => Criteria.GetOrAdd(user, _ => Seed["savedCriteria"]!.DeepClone().AsArray());

    static IEnumerable<JsonNode> Chosen(string user, bool groupFirst, string list) =>
        Saved(user).Where(c => (bool)c!["IsGroupFirst"]! == groupFirst).SelectMany(c => c![list]!.AsArray()!)!;

    static string Id(JsonNode node, string name = "ExtId") => (string)node[name]!;

    static bool Matches(JsonNode node, string? term, params string[] names) =>
        string.IsNullOrWhiteSpace(term) || names.Any(n => ((string?)node[n] ?? "").Contains(term.Trim(), StringComparison.OrdinalIgnoreCase));

    static object Page(IEnumerable<JsonNode[]> rows, int? offset, int? limit)
    {
        var all = rows.ToList();
        return Store.G(all.Skip(offset ?? 0).Take(limit ?? 20).SelectMany(r => r).ToList(), new { }, offset ?? 0, limit ?? 20, all.Count);
    }

    static IEnumerable<JsonNode> Children(JsonNode group) => Groups.Where(g => (int)g["ParentGroupId"]! == (int)group["GroupId"]!);

    static JsonNode? Parent(JsonNode group) => Groups.FirstOrDefault(g => (int)g["GroupId"]! == (int)group["ParentGroupId"]!);

    static List<string> Programme => Seed["programGroups"]!.AsArray().Select(n => (string)n!).ToList();

    // SBCourseEventDTO, with its student groups (SBCourseEventWithGroupsDTO) when asked.
    static JsonObject Course(JsonNode course, bool withGroups)
    {
        var dto = course.DeepClone().AsObject();
        dto.Remove("Groups");
        dto.Remove("Lessons");
        dto["Status"] = Seed["registeredCourseEvents"]!.AsArray().Any(n => (string)n! == Id(course, "ExtID")) ? "Linked" : "Unlinked";
        if (withGroups)
            dto["StudentGroups"] = new JsonArray(Groups.Where(g => InCourse(course, g)).Select(g => Group(g, false)).ToArray());
        return dto;
    }

    static bool InCourse(JsonNode course, JsonNode group) => course["Groups"]!.AsArray().Any(n => (string)n! == Id(group));

    // SBStudentGroupDTO, with its course events (SBStudentGroupWithCourseEventsDTO) when asked.
    static JsonNode Group(JsonNode group) => Group(group, true);

    static JsonObject Group(JsonNode group, bool withCourses)
    {
        var dto = group.DeepClone().AsObject();
        dto["IsRegisteredOnProgram"] = Programme.Contains(Id(group)) || Parent(group) is JsonNode p && Programme.Contains(Id(p));
        if (withCourses)
            dto["CourseEvents"] = new JsonArray(Courses.Where(c => InCourse(c, group)).Select(c => (JsonNode)Course(c, false)).ToArray());
        return dto;
    }

    // SBStudentGroupAndCourseEventsDTO: the student's registered and chosen course events, and the programme's and
    // the chosen student groups with their parents and child groups.
    static JsonObject Mine(string user)
    {
        var courses = Seed["registeredCourseEvents"]!.AsArray().Select(n => (string)n!).Concat(Chosen(user, false, "CriterionCourseEvents").Select(n => Id(n))).ToHashSet();
        var chosen = Groups.Where(g => Programme.Concat(Chosen(user, true, "CriterionStudentGroups").Select(n => Id(n))).Contains(Id(g))).ToList();
        var groups = chosen.Concat(chosen.SelectMany(Children)).Concat(chosen.Select(Parent).OfType<JsonNode>()).Distinct().ToList();
        return new JsonObject
        {
            ["StudentGroups"] = new JsonArray(Groups.Where(groups.Contains).Select(Group).ToArray()),
            ["CourseEvents"] = new JsonArray(Courses.Where(c => courses.Contains(Id(c, "ExtID"))).Select(c => (JsonNode)Course(c, true)).ToArray()),
            ["SavedCriteria"] = Saved(user).DeepClone(),
            ["ScheduleUrlKey"] = Keys.TryGetValue(user, out var key) ? key : null
        };
    }

    record Event(string Uid, DateTime Start, DateTime End, string Summary, string Location, string Description);

    // The lessons of the chosen course events over the next four weeks. A course chosen first takes its lessons for
    // all or the chosen groups; a group chosen first takes all or the chosen of its course events, with the lessons
    // for everyone, for the group and for its parent group.
    static List<Event> Events(string user)
    {
        var lessons = new List<(JsonNode Course, int Index)>();
        foreach (var criterion in Saved(user).Select(c => c!))
        {
            var courseIds = criterion["CriterionCourseEvents"]!.AsArray().Select(n => Id(n!)).ToList();
            var groupIds = criterion["CriterionStudentGroups"]!.AsArray().Select(n => Id(n!)).ToList();
            if ((bool)criterion["IsGroupFirst"]!)
            {
                var group = Groups.FirstOrDefault(g => groupIds.Contains(Id(g)));
                if (group == null)
                    continue;
                groupIds = new[] { group, Parent(group) }.OfType<JsonNode>().Select(g => Id(g)).ToList();
                courseIds = Courses.Where(c => InCourse(c, group) && (courseIds.Count == 0 || courseIds.Contains(Id(c, "ExtID")))).Select(c => Id(c, "ExtID")).ToList();
            }
            foreach (var course in Courses.Where(c => courseIds.Contains(Id(c, "ExtID"))))
                lessons.AddRange(course["Lessons"]!.AsArray().Select((l, i) => (l!, i))
                    .Where(l => l.Item1["Group"] is not JsonNode g || groupIds.Count == 0 || groupIds.Contains((string)g!)).Select(l => (course, l.i)));
        }
        var events = new List<Event>();
        foreach (var day in Enumerable.Range(0, 28).Select(d => DateTime.Today.AddDays(d)))
            foreach (var (course, index) in lessons.Distinct().Where(l => (int)l.Course["Lessons"]![l.Index]!["Weekday"]! == (int)day.DayOfWeek))
            {
                var lesson = course["Lessons"]![index]!;
                TimeSpan Time(string name) => TimeSpan.Parse((string)lesson[name]!, CultureInfo.InvariantCulture);
                events.Add(new Event($"{Id(course, "ExtID")}-{index}-{day:yyyyMMdd}", day + Time("Start"), day + Time("End"),
                    $"{course["CourseCode"]} {course["CourseNameEn"]}, {lesson["Kind"]}", (string)lesson["Location"]!,
                    lesson["Group"] is JsonNode g ? (string)Groups.First(x => Id(x) == (string)g!)["GroupCode"]! : ""));
            }
        return events.OrderBy(e => e.Start).ToList();
    }
}
