// Stand-in for the app proxy's info endpoints: the seed's news.
static class Info
{
    public static void Map(RouteGroupBuilder authApi)
    {
        authApi.MapGet("/info/v1/news", () => Store.G(Store.Seed["news"]!.AsArray(), new { ResultCode = "Success" }));
    }
}
