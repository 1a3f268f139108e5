using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

/// <summary>
/// A child's request for extra time. ApprovedMinutes, ApprovedScope and RespondedAt stay null
/// until a parent has answered.
/// </summary>
public sealed class TimeExtensionRequestDTO
{
    [JsonPropertyName("requestId")]
    public string RequestId { get; set; } = string.Empty;

    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("familyId")]
    public string FamilyId { get; set; } = string.Empty;

    /// <summary>
    /// ScreenTime or GameTime.
    /// </summary>
    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    /// <summary>
    /// Holds what was asked for. The granted window is read from ApprovedScope instead.
    /// </summary>
    [JsonPropertyName("requestedScope")]
    public string RequestedScope { get; set; } = string.Empty;

    [JsonPropertyName("requestedMinutes")]
    public int RequestedMinutes { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("approvedMinutes")]
    public int? ApprovedMinutes { get; set; }

    [JsonPropertyName("approvedScope")]
    public string? ApprovedScope { get; set; }

    /// <summary>
    /// Not nullable, so a missing value reads as DateTime.MinValue.
    /// </summary>
    [JsonPropertyName("createdAt")]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Its Kind follows the sent text: Utc for "Z", Local for an offset, Unspecified for neither.
    /// </summary>
    [JsonPropertyName("respondedAt")]
    public DateTime? RespondedAt { get; set; }
}
