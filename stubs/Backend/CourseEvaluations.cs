// Stand-in for the app proxy's course-evaluation endpoint: the seed's evaluations; a survey whose closing day has passed
// is closed (no SurveyLink), and the hours left to answer are counted from now.
static class CourseEvaluations
{
    public static void Map(RouteGroupBuilder authApi)
    {
        authApi.MapGet("/courseEvaluations/v1/evaluations", () => Store.G(Store.Seed["courseEvaluations"]!.AsArray().Select(node =>
        {
            var evaluation = node!.DeepClone().AsObject();
            var hoursLeft = (DateTimeOffset.Parse((string)evaluation["SurveyCloseDayDate"]!) - DateTimeOffset.Now).TotalHours;
            evaluation["HoursLeftToAnswer"] = Math.Max(hoursLeft, 0);
            if (hoursLeft < 0)
                evaluation.Remove("SurveyLink");
            return evaluation;
        }).ToList(), new { ResultCode = "Success" }));
    }
}
