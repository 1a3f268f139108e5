// Stand-in for the AlriTra backend (the REST API under HttpClientSettings:BaseAddress) and for the
// B2C token endpoint. It is not the real server: it keeps, per request path, the JSON that the
// client sent and hands it back on GET, and it makes tokens from what the client gave it.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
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
        var signingKey = RandomNumberGenerator.GetBytes(32);

        // B2C resource-owner password and refresh-token grants: {Instance}{Domain}/{policy}/oauth2/v2.0/token.
        app.MapPost("/b2c/{domain}/{policy}/oauth2/v2.0/token", async (HttpContext context) =>
        {
            var form = await context.Request.ReadFormAsync();
            var subject = form["grant_type"] == "password"
                ? (string?)form["username"]
                : ReadSubject(form["refresh_token"], signingKey);
            if (string.IsNullOrEmpty(subject) || (form["grant_type"] == "password" && string.IsNullOrEmpty(form["password"])))
            {
                return Results.BadRequest(new { error = "invalid_grant", error_description = "The username or password provided in the request are invalid." });
            }

            var access = IssueToken(subject, signingKey, AccessTokenLifetime);
            return Results.Json(new { access_token = access, id_token = access, refresh_token = IssueRefreshToken(subject, signingKey) });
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

        // Everything else is a document store keyed by path. Calls need a token this stand-in issued.
        app.Map("/{**path}", async (HttpContext context, string? path) =>
        {
            if (!IsAuthorized(context.Request, signingKey))
            {
                return Results.Unauthorized();
            }

            var key = (path ?? string.Empty).Trim('/');
            switch (context.Request.Method)
            {
                case "GET":
                    if (documents.TryGetValue(key, out var stored))
                    {
                        return Results.Text(stored.ToJsonString(), "application/json");
                    }

                    return Unpaid(key) is { } unpaid ? Results.Json(unpaid) : Results.NotFound();
                case "DELETE":
                    documents.TryRemove(key, out _);
                    return Results.NoContent();
                default:
                    var sent = await ReadBodyAsync(context.Request);
                    var merged = documents.AddOrUpdate(
                        key,
                        _ => WithId(sent),
                        (_, existing) => Merge(existing, sent));
                    return Results.Text(merged.ToJsonString(), "application/json");
            }
        });

        return app;
    }

    /// <summary>The address the started app listens on.</summary>
    public static string GetAddress(WebApplication app)
        => app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

    /// <summary>
    /// Subscription status and features that no test has set answer as unpaid: no subscription,
    /// every feature off.
    /// </summary>
    private static object? Unpaid(string key)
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

        return parts.Length == 4 && string.Equals(parts[3], "features", StringComparison.OrdinalIgnoreCase)
            ? new { familyId, features = Array.Empty<object>() }
            : null;
    }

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
    /// A new object gets an "id" made from its own content when the client sent none.
    /// </summary>
    private static JsonNode WithId(JsonNode? sent)
    {
        if (sent is JsonObject obj && !obj.Any(pair => string.Equals(pair.Key, "id", StringComparison.OrdinalIgnoreCase)))
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(obj.ToJsonString()));
            obj["id"] = new Guid(hash).ToString();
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

    private static bool IsAuthorized(HttpRequest request, byte[] key)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.Ordinal)
            && ReadClaims(header["Bearer ".Length..], key) is { } claims
            && claims["exp"]!.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static string IssueToken(string subject, byte[] key, TimeSpan lifetime)
    {
        var oid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(subject.ToLowerInvariant()))).ToString();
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
