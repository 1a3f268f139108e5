using System.Text.Json;

namespace AlriTra.Core.Exceptions;

/// <summary>
/// Reads a failed time extension request for the text meant for the family.
/// </summary>
public static class RequestMoreTimeServiceErrorCodes
{
    /// <summary>
    /// A <see cref="RequestException"/> message reads "HTTP 409 (Conflict): {body}". The body's
    /// "message" is the parent-facing text; a body without one is returned as it is.
    /// </summary>
    public static string ExtractParentMessage(string message)
    {
        var body = message;
        var bodyStart = message.IndexOf("): ", StringComparison.Ordinal);
        if (message.StartsWith("HTTP ", StringComparison.Ordinal) && bodyStart >= 0)
        {
            body = message[(bodyStart + 3)..];
        }

        try
        {
            using var document = JsonDocument.Parse(body);
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("message", out var parentMessage)
                && parentMessage.ValueKind == JsonValueKind.String)
            {
                return parentMessage.GetString()!;
            }
        }
        catch (JsonException)
        {
            // Not JSON: the body is the text.
        }

        return body.Trim();
    }
}
