/*
 * Reports whether a child can use the time bank of one limit type right now, and how many minutes
 * are available, under camelCase JSON names.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

public sealed class TimeBankAvailabilityDTO
{
    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    [JsonPropertyName("canUseNow")]
    public bool CanUseNow { get; set; }

    [JsonPropertyName("availableMinutes")]
    public int AvailableMinutes { get; set; }
}
