/*
 * Result of approving a time-extension request, with fixed camelCase JSON names. It carries the
 * request id and status, requested versus approved minutes, and the approved date as a string.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

public sealed class ApproveTimeExtensionResponseDTO
{
    [JsonPropertyName("requestId")]
    public string RequestId { get; set; } = string.Empty;

    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("requestedMinutes")]
    public int RequestedMinutes { get; set; }

    [JsonPropertyName("approvedMinutes")]
    public int ApprovedMinutes { get; set; }

    [JsonPropertyName("approvedForDate")]
    public string? ApprovedForDate { get; set; }

    /// <summary>
    /// These are nullable, so a response can omit when and by whom it was answered.
    /// </summary>
    [JsonPropertyName("respondedAt")]
    public DateTime? RespondedAt { get; set; }

    [JsonPropertyName("respondedByUserId")]
    public string? RespondedByUserId { get; set; }
}
