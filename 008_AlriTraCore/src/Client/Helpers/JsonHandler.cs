/*
 * Wraps System.Text.Json so every call matches property names case-insensitively; each call builds
 * a fresh options object and does not share one.
 */
using System.Text.Json;

namespace AlriTra.Core.Client.Helpers;

public static class JsonHandler
{
    public static T Deserialize<T>(string result) => JsonSerializer.Deserialize<T>(result, GetJsonOptions());

    public static string Serialize<T>(T result) => JsonSerializer.Serialize(result, GetJsonOptions());

    private static JsonSerializerOptions GetJsonOptions()
    {
        return new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
    }
}
