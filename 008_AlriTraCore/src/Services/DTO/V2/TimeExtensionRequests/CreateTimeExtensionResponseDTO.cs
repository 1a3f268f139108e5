using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

/// <summary>
/// Outcome of a new time extension request. Status is AutoApproved when the request was granted
/// at once, and ApprovedMinutes then holds the granted amount; it is null while the request waits
/// for a parent.
/// </summary>
public sealed class CreateTimeExtensionResponseDTO
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("approvedMinutes")]
    public int? ApprovedMinutes { get; set; }
}
