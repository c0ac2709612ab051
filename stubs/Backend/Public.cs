// Stand-in for the app proxy's endpoints that need no sign-in: ping, whoami, launch and config.
using System.Text.Json.Nodes;

static class Public
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapGet("/public/ping", () => new { Success = true });
        api.MapGet("/public/whoami", (HttpContext context) =>
        {
            var signedIn = Store.User(context) != null;
            var whoami = signedIn ? Store.Seed["student"]!.DeepClone().AsObject() : new JsonObject();
            whoami["IsAuthenticated"] = signedIn;
            return whoami;
        });
        api.MapGet("/public/onapplicationlaunch", () => Results.Ok());
        api.MapGet("/v1/config", () => Store.Seed["config"]);
    }
}
