using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

/// <summary>
/// A child's request for extra time; the child is named in the path, the family here. Reason is
/// optional and may be null.
/// </summary>
public sealed class CreateTimeExtensionRequestDTO
{
    [JsonPropertyName("familyId")]
    public string FamilyId { get; set; } = string.Empty;

    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    [JsonPropertyName("requestedMinutes")]
    public int RequestedMinutes { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// The window asked for: "Daily", "Weekly" or "Both"; null when the caller names none.
    /// </summary>
    [JsonPropertyName("requestedScope")]
    public string? RequestedScope { get; set; }
}
