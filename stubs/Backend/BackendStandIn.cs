// Stand-in for the AlriTra backend (the REST API under HttpClientSettings:BaseAddress), for the
// B2C token and password reset endpoints, and for the Azure AD app token and Microsoft Graph user
// calls that registration makes. It is not the real server: it keeps, per request path, the JSON
// that the client sent and hands it back on GET, and it makes tokens from what the client gave it.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace AlriTra.Stubs.Backend;

public static class BackendStandIn
{
    private static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);

    /// <summary>Paths under which the server answers 403 entitlement_missing to a family without an active subscription.</summary>
    private static readonly string[] PaidPaths = ["v2/usage/time-bank/", "v2/ChoreRewards/", "v2/usage/time-extension-requests/"];

    /// <summary>
    /// Paths whose GET answers a list, with the field the client reads an item's id from, the
    /// status a new item starts in, and what a POST to {list}/{id}/{action} sets: the item's status
    /// and the time field that records it. A POST to the list adds the item.
    /// </summary>
    private static readonly (string Pattern, string IdField, string? NewStatus, (string Action, string Status, string TimeField)[] Actions)[] ListPaths =
    [
        (@"^v2/usage/time-extension-requests/(?<child>[^/]+)$", "requestId", "Pending", [("approve", "Approved", "respondedAt"), ("deny", "Denied", "respondedAt")]),
        (@"^v2/ChoreRewards/(?<child>[^/]+)$", "id", "Available",
            [("complete", "PendingApproval", "completedAt"), ("approve", "Approved", "approvedAt"), ("reject", "Rejected", "rejectedAt")]),
        (@"^v2/settings/house-rules$", "id", null, []),
        (@"^v2/user/(?<child>[^/]+)/active-family-requests$", "requestId", "Pending",
            [("cancel", "Cancelled", "respondedAt"), ("approve", "Approved", "respondedAt"), ("deny", "Denied", "respondedAt")]),
    ];

    /// <summary>The boolean features the app reads: on for a family with an active subscription, off for any other.</summary>
    private static readonly string[] FeatureFlags = ["time_bank_enabled", "time_bank_rewards_enabled", "schedule_presets_enabled"];

    /// <summary>
    /// Builds the app on the given loopback URL; port 0 takes a free port (read it from
    /// <see cref="GetAddress"/> once started).
    /// </summary>
    public static WebApplication Build(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        var documents = new ConcurrentDictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
        // The password each user signs in with: set by registration, or by the first password grant.
        var passwords = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var signingKey = RandomNumberGenerator.GetBytes(32);

        // B2C resource-owner password and refresh-token grants: {Instance}{Domain}/{policy}/oauth2/v2.0/token.
        app.MapPost("/b2c/{domain}/{policy}/oauth2/v2.0/token", async (HttpContext context) =>
        {
            var form = await context.Request.ReadFormAsync();
            var subject = form["grant_type"] == "password"
                ? (string?)form["username"]
                : ReadSubject(form["refresh_token"], signingKey);
            if (string.IsNullOrEmpty(subject) || (form["grant_type"] == "password"
                && (string.IsNullOrEmpty(form["password"]) || passwords.GetOrAdd(subject, form["password"]!) != form["password"])))
            {
                return Results.BadRequest(new { error = "invalid_grant", error_description = "The username or password provided in the request are invalid." });
            }

            var access = IssueToken(subject, signingKey, AccessTokenLifetime);
            return Results.Json(new { access_token = access, id_token = access, refresh_token = IssueRefreshToken(subject, signingKey) });
        });

        // The password reset flow opens this page in the browser.
        app.MapGet("/b2c/{domain}/{policy}/oauth2/v2.0/authorize", (string policy, HttpRequest request) => Results.Content(
            $"<!doctype html><title>Reset password</title><h1>Reset password</h1><p>Policy {WebUtility.HtmlEncode(policy)}: " +
            $"this stand-in sends no e-mail. <a href=\"{WebUtility.HtmlEncode(request.Query["redirect_uri"])}\">Back</a></p>", "text/html"));

        // Azure AD client-credentials grant: the app token for the Graph calls.
        app.MapPost("/aad/{tenant}/oauth2/v2.0/token", async (HttpContext context) =>
        {
            var form = await context.Request.ReadFormAsync();
            if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]))
            {
                return Results.BadRequest(new { error = "invalid_client" });
            }

            return Results.Json(new { access_token = IssueToken(form["client_id"]!, signingKey, AccessTokenLifetime), token_type = "Bearer" });
        });

        // Microsoft Graph: registration creates the user, who then signs in through the password grant.
        app.MapPost("/graph/v1.0/users", async (HttpContext context) =>
        {
            if (Caller(context.Request, signingKey) is null)
            {
                return Results.Unauthorized();
            }

            var user = await ReadBodyAsync(context.Request);
            var email = Field(user?["identities"]?[0], "issuerAssignedId");
            var password = Field(user?["passwordProfile"], "password");
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || !passwords.TryAdd(email, password))
            {
                return Results.BadRequest(new { error = new { code = "Request_BadRequest", message = "Another object with the same value for property userPrincipalName already exists." } });
            }

            return Results.Json(new { id = ObjectId(email), userPrincipalName = Field(user, "userPrincipalName") }, statusCode: StatusCodes.Status201Created);
        });

        // Parent password checks: the named user's, or for leaving the app the caller's, sign-in password.
        app.MapPost("/v2/user/verifyParent", async (HttpContext context) =>
        {
            if (Caller(context.Request, signingKey) is null)
            {
                return Results.Unauthorized();
            }

            var sent = await ReadBodyAsync(context.Request);
            var userId = Field(sent, "userId");
            var user = passwords.FirstOrDefault(pair => string.Equals(pair.Key, userId, StringComparison.OrdinalIgnoreCase) || ObjectId(pair.Key) == userId);
            return Results.Json(user.Key is not null && user.Value == Field(sent, "password"));
        });
        app.MapPost("/v2/user/verifyParent/exit", async (HttpContext context) =>
        {
            var caller = Caller(context.Request, signingKey);
            var sent = await ReadBodyAsync(context.Request);
            return caller is null ? Results.Unauthorized()
                : Results.Json(passwords.TryGetValue(Field(caller, "emails") ?? string.Empty, out var password) && password == Field(sent, "password"));
        });

        // The backend's own rotation: the refresh token names the user it was issued to.
        app.MapPost("/Auth/refreshV2", async (HttpContext context) =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body);
            var subject = ReadSubject(body?["refreshToken"]?.GetValue<string>(), signingKey);
            if (subject is null)
            {
                return Results.Unauthorized();
            }

            return Results.Json(new { token = IssueToken(subject, signingKey, AccessTokenLifetime), refreshToken = IssueRefreshToken(subject, signingKey) });
        });

        // Everything else is a document store keyed by path. Calls need a token this stand-in issued;
        // each call reads and writes the store whole, one at a time.
        app.Map("/{**path}", async (HttpContext context, string? path) =>
        {
            if (Caller(context.Request, signingKey) is null)
            {
                return Results.Unauthorized();
            }

            var key = (path ?? string.Empty).Trim('/');
            var sent = context.Request.Method is "GET" or "DELETE" ? null : await ReadBodyAsync(context.Request);
            lock (documents)
            {
                return Answer(key, context.Request, sent, documents);
            }
        });

        return app;
    }

    /// <summary>The address the started app listens on.</summary>
    public static string GetAddress(WebApplication app)
        => app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

    /// <summary>The answer to one call of the document store; the caller holds the store's lock.</summary>
    private static IResult Answer(string key, HttpRequest request, JsonNode? sent, ConcurrentDictionary<string, JsonNode> documents)
    {
        var list = ListOf(key);
        var items = list is null ? null : documents.GetValueOrDefault(list.Value.ListKey) as JsonArray;
        var (pattern, idField, newStatus, actions) = list is null ? default : ListPaths[list.Value.Index];
        var item = list?.After is [var id, ..] ? items?.FirstOrDefault(kept => Field(kept, idField) == id) as JsonObject : null;
        if (IsPaidPath(key) && !IsPaid(FamilyOf(request, sent, item, documents), documents))
        {
            return Results.Json(new { error = "entitlement_missing", message = "This feature needs an active subscription." }, statusCode: StatusCodes.Status403Forbidden);
        }

        switch (request.Method)
        {
            case "GET" when list?.After is [] or ["pending"]:
                // A list answers what is kept ([] when nothing is), filtered by ?status= or by /pending.
                var status = list.Value.After.Length == 1 ? "Pending" : request.Query["status"].FirstOrDefault();
                return Results.Text(new JsonArray([.. (items ?? []).Where(kept => status is null
                    || string.Equals(Field(kept, "status"), status, StringComparison.OrdinalIgnoreCase)).Select(kept => kept?.DeepClone())]).ToJsonString(), "application/json");
            case "GET":
                if (documents.TryGetValue(key, out var stored))
                {
                    return Results.Text(stored.ToJsonString(), "application/json");
                }

                return Default(key, documents) is { } answer ? Results.Json(answer) : Results.NotFound();
            case "DELETE" when item is not null:
                items!.Remove(item);
                return Results.NoContent();
            case "DELETE":
                documents.TryRemove(key, out _);
                return Results.NoContent();
            case "POST" when list?.After is []:
                if (newStatus is not null && sent is JsonObject created)
                {
                    created["status"] = newStatus;
                    created["childUserId"] = Regex.Match(list.Value.ListKey, pattern, RegexOptions.IgnoreCase).Groups["child"].Value;
                    created["createdAt"] = DateTime.UtcNow;
                }

                var added = WithId(sent, idField);
                documents[list.Value.ListKey] = new JsonArray([.. (items ?? []).Select(old => old?.DeepClone()), added.DeepClone()]);
                return Results.Text(added.ToJsonString(), "application/json");
            case "POST" when list?.After is [_, var action] && actions.FirstOrDefault(known => known.Action == action) is { Status: { } next, TimeField: var timeField }:
                if (item is null)
                {
                    return Results.NotFound();
                }

                item["status"] = next;
                item[timeField] = DateTime.UtcNow;
                if (action == "approve" && item["requestedMinutes"] is { } requested)
                {
                    // A time extension is approved for the minutes the parent sent, else for those asked.
                    item["approvedMinutes"] = (sent?["approvedMinutes"] ?? requested).DeepClone();
                }

                return Results.Text(item.ToJsonString(), "application/json");
            case "PUT" when item is not null:
                return Results.Text(Merge(item, sent).ToJsonString(), "application/json");
            default:
                var merged = documents.AddOrUpdate(key, _ => WithId(sent), (_, existing) => Merge(existing, sent));
                return Results.Text(merged.ToJsonString(), "application/json");
        }
    }

    /// <summary>
    /// What a path answers when no test has set it: a subscription is unpaid; the features of a
    /// family are the flags the app reads, on only with an active subscription.
    /// </summary>
    private static object? Default(string key, ConcurrentDictionary<string, JsonNode> documents)
    {
        var parts = key.Split('/');
        if (parts.Length < 3 || !string.Equals(parts[0], "v2", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(parts[1], "subscriptions", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var familyId = parts[2];
        if (parts.Length == 3)
        {
            return new { familyId, hasSubscription = false, isActive = false, status = "none", isTrialing = false };
        }

        var paid = IsPaid(familyId, documents);
        return parts.Length == 4 && string.Equals(parts[3], "features", StringComparison.OrdinalIgnoreCase)
            ? new { familyId, features = FeatureFlags.Select(featureKey => new { featureKey, boolValue = paid }) }
            : null;
    }

    /// <summary>The list path a key lies in, and the segments after it (an item's id, an action); null when it lies in none.</summary>
    private static (string ListKey, int Index, string[] After)? ListOf(string key)
    {
        var parts = key.Split('/');
        for (var rest = 0; rest <= 2 && rest < parts.Length; rest++)
        {
            var listKey = string.Join('/', parts[..^rest]);
            var index = Array.FindIndex(ListPaths, list => Regex.IsMatch(listKey, list.Pattern, RegexOptions.IgnoreCase));
            if (index >= 0)
            {
                return (listKey, index, parts[^rest..]);
            }
        }

        return null;
    }

    private static bool IsPaidPath(string key)
        => PaidPaths.Any(paid => key.StartsWith(paid, StringComparison.OrdinalIgnoreCase));

    /// <summary>Whether a test stored an active subscription for the family.</summary>
    private static bool IsPaid(string? familyId, ConcurrentDictionary<string, JsonNode> documents)
        => familyId is not null && documents.TryGetValue($"v2/subscriptions/{familyId}", out var subscription)
            && Field(subscription, "isActive") == "true";

    /// <summary>
    /// The family a call is for: its familyId query or body field, the familyId of the list item
    /// the path names (an approval names its request), or else the caller's family (what GET
    /// v2/family answers).
    /// </summary>
    private static string? FamilyOf(HttpRequest request, JsonNode? sent, JsonNode? item, ConcurrentDictionary<string, JsonNode> documents)
    {
        var familyId = request.Query["familyId"].FirstOrDefault() ?? Field(sent, "familyId") ?? Field(item, "familyId")
            ?? Field(documents.GetValueOrDefault("v2/family"), "id");
        return string.IsNullOrEmpty(familyId) ? null : familyId;
    }

    /// <summary>A field of a JSON object by name, ignoring case; null when it is absent.</summary>
    private static string? Field(JsonNode? node, string name)
        => (node as JsonObject)?.FirstOrDefault(pair => string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();

    private static async Task<JsonNode?> ReadBodyAsync(HttpRequest request)
    {
        if (request.HasFormContentType)
        {
            // Multipart uploads (profile pictures) are kept as the file's name.
            var form = await request.ReadFormAsync();
            return new JsonObject { ["pictureUrl"] = form.Files.FirstOrDefault()?.FileName };
        }

        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
    }

    /// <summary>
    /// A new object gets an id (under "id" unless named) made from its own content when the client sent none.
    /// </summary>
    private static JsonNode WithId(JsonNode? sent, string idField = "id")
    {
        if (sent is JsonObject obj && !obj.Any(pair => string.Equals(pair.Key, idField, StringComparison.OrdinalIgnoreCase)))
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(obj.ToJsonString()));
            obj[idField] = new Guid(hash).ToString();
        }

        return sent ?? new JsonObject();
    }

    /// <summary>
    /// The fields sent replace the stored ones of the same name (ignoring case); anything else
    /// replaces the stored document.
    /// </summary>
    private static JsonNode Merge(JsonNode existing, JsonNode? sent)
    {
        if (existing is not JsonObject target || sent is not JsonObject source)
        {
            return sent ?? existing;
        }

        foreach (var (name, value) in source.ToList())
        {
            var current = target.FirstOrDefault(pair => string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)).Key;
            if (current is not null)
            {
                target.Remove(current);
            }

            source.Remove(name);
            target[current ?? name] = value;
        }

        return target;
    }

    /// <summary>The claims of the bearer token when this stand-in signed it and it has not expired; null otherwise.</summary>
    private static JsonObject? Caller(HttpRequest request, byte[] key)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.Ordinal)
            && ReadClaims(header["Bearer ".Length..], key) is { } claims
            && claims["exp"]!.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
    }

    /// <summary>The object id a user's tokens carry, made from the sign-in name.</summary>
    private static string ObjectId(string subject) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(subject.ToLowerInvariant()))).ToString();

    private static string IssueToken(string subject, byte[] key, TimeSpan lifetime)
    {
        var oid = ObjectId(subject);
        var claims = new JsonObject
        {
            ["sub"] = oid,
            ["oid"] = oid,
            ["emails"] = subject,
            ["exp"] = DateTimeOffset.UtcNow.Add(lifetime).ToUnixTimeSeconds(),
            ["jti"] = Guid.NewGuid().ToString()
        };
        return Sign(claims, key);
    }

    private static string IssueRefreshToken(string subject, byte[] key)
        => Sign(new JsonObject { ["refresh_for"] = subject, ["jti"] = Guid.NewGuid().ToString() }, key);

    private static string? ReadSubject(string? refreshToken, byte[] key)
        => ReadClaims(refreshToken, key)?["refresh_for"]?.GetValue<string>();

    private static string Sign(JsonObject claims, byte[] key)
    {
        var header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var payload = Base64Url(Encoding.UTF8.GetBytes(claims.ToJsonString()));
        var signature = Base64Url(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes($"{header}.{payload}")));
        return $"{header}.{payload}.{signature}";
    }

    /// <summary>The token's claims when this stand-in signed it; null for anything else.</summary>
    private static JsonObject? ReadClaims(string? token, byte[] key)
    {
        var parts = token?.Split('.');
        if (parts is not { Length: 3 })
        {
            return null;
        }

        var expected = Base64Url(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}")));
        if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(parts[2])))
        {
            return null;
        }

        var json = parts[1].Replace('-', '+').Replace('_', '/');
        json = json.PadRight(json.Length + (4 - json.Length % 4) % 4, '=');
        return JsonNode.Parse(Convert.FromBase64String(json)) as JsonObject;
    }

    private static string Base64Url(byte[] bytes)
        => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
