/*
 * Approval input for a time-extension request. Every field is optional and bound to a camelCase
 * JSON name, and the approved date is a plain string.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

public sealed class ApproveTimeExtensionRequestDTO
{
    [JsonPropertyName("approvedMinutes")]
    public int? ApprovedMinutes { get; set; }

    [JsonPropertyName("scope")]
    public string? Scope { get; set; }
    [JsonPropertyName("approvedForDate")]
    public string? ApprovedForDate { get; set; }
}
