/*
 * Denial input for a time-extension request, with an optional reason.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

public sealed class DenyTimeExtensionRequestDTO
{
    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}
