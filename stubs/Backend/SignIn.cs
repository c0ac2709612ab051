// Stand-in for the sign-in services: ADFS authorize/token and mobileauth authorize/token/revoke.
static class SignIn
{
    public static void Map(WebApplication app)
    {
        // Unlike ADFS, client_id and redirect_uri are not checked against a registered client.
        var adfs = app.MapGroup("/adfs/oauth2").RequireHost("fs.university.example");
        // No sign-in form: the seed student is signed in at once.
        adfs.MapGet("/authorize", (string redirect_uri, string? state) =>
            Results.Redirect(redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + "code=" + Store.Issue(Store.Codes, (string)Store.Seed["student"]!["LiUid"]!)
                + (state == null ? "" : "&state=" + Uri.EscapeDataString(state))));
        adfs.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            // Only grant_type and code are checked; ADFS also matches client_id and redirect_uri
            // and returns token_type and expires_in.
            return form["grant_type"] == "authorization_code" && Store.Codes.TryRemove(form["code"].ToString(), out var user)
                ? Results.Json(new { access_token = Store.Issue(Store.AccessTokens, user) })
                : Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);
        });

        var mobileAuth = app.MapGroup("/oauth").RequireHost("mobileauth.example");
        mobileAuth.MapGet("/authorize", (HttpRequest request) =>
        {
            if (Store.Owner(request, Store.AccessTokens) is not string user)
            {
                return Results.Unauthorized();
            }
            var userToken = Store.Issue(Store.UserTokens, user);
            return Results.Json(new { UserToken = userToken, LogonToken = Store.Issue(Store.LogonTokens, userToken) });
        });
        mobileAuth.MapGet("/token", (HttpRequest request) => Store.Owner(request, Store.UserTokens) == null
            ? Results.Unauthorized()
            : Results.Json(new { LogonToken = Store.Issue(Store.LogonTokens, Store.Bearer(request)!) }));
        mobileAuth.MapPost("/revoke", async (HttpRequest request) =>
        {
            Store.UserTokens.TryRemove((await request.ReadFormAsync())["token"].ToString(), out _);
            return Results.Ok();
        });
    }
}
