// Stand-in for every backend host the app names (app proxy, ADFS, mobileauth), told apart by the Host header.
var builder = WebApplication.CreateBuilder(args);
// Only the port of --urls is used: the server listens on the loopback address alone.
var port = builder.Configuration["urls"] is string urls ? new Uri(urls.Split(';')[0]).Port : 5080;
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var minVersion = Store.Normalize(Version.Parse((string)Store.Seed["minClientVersion"]!));
app.Use(async (context, next) =>
{
    if (Version.TryParse(context.Request.Headers["X-prirobex-client-app-version"], out var version) && Store.Normalize(version) < minVersion)
    {
        context.Response.StatusCode = StatusCodes.Status412PreconditionFailed;
        await context.Response.WriteAsync("Unsupported client version");
        return;
    }
    await next();
});

SignIn.Map(app);
Resources.Map(app);
var api = app.MapGroup("/api").RequireHost("appproxy.example");
var authApi = api.MapGroup("").AddEndpointFilter((context, next) =>
    Store.User(context.HttpContext) != null ? next(context) : ValueTask.FromResult<object?>(Results.Unauthorized()));
Public.Map(api);
Info.Map(authApi);
Exams.Map(api, authApi);
Campusbuss.Map(api);
CourseEvaluations.Map(authApi);
RequestLog.Map(api);
Schedule.Map(app, authApi);
StudentServices.Map(authApi);
RoomBooking.Map(authApi);
authApi.MapFallback("{**path}", () => Results.NotFound());
app.Run();
