/*
 * Models requests to move a child from one family to another, along with the body that creates
 * such a request. Status is read through SwitchRequestStatusJsonConverter and kept as text.
 * StatusEnum parses that text on every access and throws RequestException when no
 * SwitchRequestStatus name matches.
 */
using System.Text.Json.Serialization;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services.DTO.V2.Family;

public sealed class SwitchRequestDTO
{
    [JsonPropertyName("requestId")]
    public string RequestId { get; set; } = string.Empty;

    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("fromFamilyId")]
    public string FromFamilyId { get; set; } = string.Empty;

    [JsonPropertyName("toFamilyId")]
    public string ToFamilyId { get; set; } = string.Empty;

    /// <summary>
    /// API may return JSON enum as integer or string; client uses <see cref="SwitchRequestStatusParser"/> for <see cref="StatusEnum"/>.
    /// </summary>
    [JsonPropertyName("status")]
    [JsonConverter(typeof(SwitchRequestStatusJsonConverter))]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("respondedAt")]
    public DateTime? RespondedAt { get; set; }

    [JsonPropertyName("respondedByUserId")]
    public string? RespondedByUserId { get; set; }

    /// <summary>
    /// Computed on every access and not cached; an unknown status throws here, not during
    /// deserialization.
    /// </summary>
    public SwitchRequestStatus StatusEnum => SwitchRequestStatusParser.Parse(Status);
}

public sealed class CreateSwitchRequestDTO
{
    [JsonPropertyName("toFamilyId")]
    public string ToFamilyId { get; set; } = string.Empty;
}

public static class SwitchRequestStatusParser
{
    /// <summary>
    /// Names match in any case, and numeric text such as "1" also parses, even when no member has
    /// that value.
    /// </summary>
    public static SwitchRequestStatus Parse(string status)
    {
        if (Enum.TryParse<SwitchRequestStatus>(status, ignoreCase: true, out var parsed))
            return parsed;

        // A null or empty status also ends here; the message lists every valid name.
        throw new RequestException(
            $"Invalid switch request status in response: '{status}'. " +
            $"Expected one of: {string.Join(", ", Enum.GetNames<SwitchRequestStatus>())}.");
    }
}

/// <summary>
/// Keeps a switch request status as its name when the API sends the numeric code.
/// </summary>
public sealed class SwitchRequestStatusJsonConverter : EnumNameJsonConverter<SwitchRequestStatus>
{
}
