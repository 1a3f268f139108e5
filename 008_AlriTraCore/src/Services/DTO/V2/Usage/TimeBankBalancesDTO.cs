/*
 * Combines a child's per-type time-bank balances with the pause state: whether charging is paused,
 * an optional end date and when the pause began in UTC.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

public sealed class TimeBankBalancesDTO
{
    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("balances")]
    public TimeBankBalancesDataDTO Balances { get; set; } = new();

    /// <summary>
    /// The JSON name is "paused" while the C# property is IsPaused.
    /// </summary>
    [JsonPropertyName("paused")]
    public bool IsPaused { get; set; }

    [JsonPropertyName("pausedThroughDate")]
    public DateOnly? PausedThroughDate { get; set; }

    [JsonPropertyName("pausedAtUtc")]
    public DateTime? PausedAtUtc { get; set; }
}
