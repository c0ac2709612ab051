// Stand-in for the app proxy's log endpoint: keeps the request and location items the app sends (GET lists them).
using System.Text.Json.Nodes;

static class RequestLog
{
    static readonly JsonObject Received = new() { ["LogRequestItems"] = new JsonArray(), ["LogLocationItems"] = new JsonArray() };

    public static void Map(RouteGroupBuilder api)
    {
        api.MapPost("/log/v1/log", (JsonObject container) =>
        {
            lock (Received)
                foreach (var list in new[] { "LogRequestItems", "LogLocationItems" })
                    foreach (var item in container[list]?.AsArray() ?? new JsonArray())
                        Received[list]!.AsArray().Add(item!.DeepClone());
            return Results.Ok();
        });
        api.MapGet("/log/v1/log", () => { lock (Received) return Received.DeepClone(); });
    }
}
