// Stand-in for the backend's data: the seed (a date written {day+N} is today plus N days) and the sign-in state.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

static class Store
{
    public static readonly JsonObject Seed = JsonNode.Parse(Regex.Replace(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), @"\{day([+-]\d+)?\}",
        match => DateTime.Today.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0).ToString("yyyy-MM-dd")),
        documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!.AsObject();

    // Token (or code) -> whom it was given to: the student's LiUid, or for a logon token its user token.
    public static readonly ConcurrentDictionary<string, string> Codes = new(), AccessTokens = new(), UserTokens = new(), LogonTokens = new();

    public static string Issue(ConcurrentDictionary<string, string> tokens, string owner)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
        tokens[token] = owner;
        return token;
    }

    public static string? Bearer(HttpRequest request)
    {
        var value = request.Headers.Authorization.ToString();
        return value.StartsWith("Bearer ") ? value[7..].Trim() : null;
    }

    public static string? Owner(HttpRequest request, ConcurrentDictionary<string, string> tokens) =>
        Bearer(request) is string token && tokens.TryGetValue(token, out var owner) ? owner : null;

    // The student whose logon token the request carries, while its user token is not revoked.
    public static string? User(HttpContext context) =>
        Owner(context.Request, LogonTokens) is string userToken && UserTokens.TryGetValue(userToken, out var user) ? user : null;

    // GenericRestResponseDTO<T,R>.
    public static object G<T>(ICollection<T> results, object customResult, long offset = 0, long limit = 0, long? total = null) =>
        new { metadata = new { resultset = new { count = results.Count, offset, limit, totalResultCount = total ?? results.Count }, customResult }, results };

    public static Version Normalize(Version v) => new(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
}
