using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// A quest badge, identified by its snake_case Key (for example "two_weeks"). EarnedAtUtc stays
/// null until the badge is earned.
/// </summary>
public sealed class QuestBadgeDTO
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// What it takes to earn the badge, shown while it is still locked.
    /// </summary>
    [JsonPropertyName("hint")]
    public string Hint { get; set; } = string.Empty;

    [JsonPropertyName("earned")]
    public bool Earned { get; set; }

    [JsonPropertyName("earnedAtUtc")]
    public DateTime? EarnedAtUtc { get; set; }
}
