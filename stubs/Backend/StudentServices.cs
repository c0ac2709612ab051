// Stand-in for the app proxy's study results: each student's courses and the results of their exam modules from the
// seed; a course is completed once every module is passed, and then takes the date and grade of its last graded module.
using System.Text.Json.Nodes;

static class StudentServices
{
    public static void Map(RouteGroupBuilder authApi)
    {
        authApi.MapGet("/studentServices/v1/courses", (HttpContext context) =>
        {
            if (Store.Seed["studyResults"]![Store.User(context)!] is not JsonArray courses)
                return Store.G(new List<object>(), new { GetCoursesResultCode = "ErrorStudentDoesNotExistInLadok" });
            return Store.G(courses.Select(c => Course(c!)).ToList(), new { GetCoursesResultCode = "Success" });
        });
    }

    static JsonObject Course(JsonNode course)
    {
        var dto = course.DeepClone().AsObject();
        var modules = dto["Modules"]!.AsArray();
        dto.Remove("Modules");
        var exams = modules.Where(m => m!["Grade"] != null).Select(m =>
        {
            var exam = m!.DeepClone().AsObject();
            exam["CourseCode"] = course["CourseCode"]!.DeepClone();
            exam["ExamEctsPoints"] = exam["ExamPoints"]!.DeepClone();
            exam["ExamResult"] = (string)exam["Grade"]! is "U" or "F" ? "Failed" : "Passed";
            return exam;
        }).ToList();
        dto["Exams"] = new JsonArray(exams.ToArray());
        dto["CourseEctsPoints"] = course["CoursePoints"]!.DeepClone();
        var passed = exams.Where(e => (string)e["ExamResult"]! == "Passed").OrderBy(e => (string?)e["Date"]).ToList();
        var completed = passed.Count == modules.Count;
        dto["ResultStatus"] = completed ? "Completed" : "Uncompleted";
        if (completed)
        {
            var last = passed.LastOrDefault(e => (string)e["GradeScaleCode"]! != "UG") ?? passed.Last();
            dto["Date"] = last["Date"]!.DeepClone();
            dto["Grade"] = last["Grade"]!.DeepClone();
            dto["GradeScaleCode"] = last["GradeScaleCode"]!.DeepClone();
        }
        return dto;
    }
}
