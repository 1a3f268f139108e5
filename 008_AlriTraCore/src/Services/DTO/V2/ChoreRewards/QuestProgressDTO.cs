/*
 * Describes a child's quest progress as returned in one JSON response: XP and level figures,
 * streak and goal counts, the current week's days, badges, tiers and recent closed weeks. All
 * numbers and names are taken as sent, and nothing here computes or checks them. The collections
 * start as empty lists, so a missing key yields an empty list rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// Backend <c>GET /api/v2/family/{familyId}/children/{childUserId}/quest-progress</c> response.
/// Day names use the family timezone (week starts Sunday). Badge/tier content lives in the shipped build and is matched by <see cref="QuestBadgeDTO.Id"/>.
/// </summary>
public sealed class QuestProgressDTO
{
    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("totalXp")]
    public int TotalXp { get; set; }

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("levelName")]
    public string LevelName { get; set; } = string.Empty;

    /// <summary>
    /// The level figures arrive precomputed; no relation between XpIntoLevel, XpForLevel and
    /// XpToNextLevel is enforced here.
    /// </summary>
    [JsonPropertyName("xpIntoLevel")]
    public int XpIntoLevel { get; set; }

    [JsonPropertyName("xpForLevel")]
    public int XpForLevel { get; set; }

    [JsonPropertyName("xpToNextLevel")]
    public int XpToNextLevel { get; set; }

    /// <summary>
    /// Sent as its own flag rather than derived from Level and MaxLevel.
    /// </summary>
    [JsonPropertyName("isMaxLevel")]
    public bool IsMaxLevel { get; set; }

    [JsonPropertyName("maxLevel")]
    public int MaxLevel { get; set; }

    [JsonPropertyName("streakDays")]
    public int StreakDays { get; set; }

    /// <summary>
    /// Goal progress is a done/target pair; a target of zero is passed through unchanged.
    /// </summary>
    [JsonPropertyName("goalDone")]
    public int GoalDone { get; set; }

    [JsonPropertyName("goalTarget")]
    public int GoalTarget { get; set; }

    [JsonPropertyName("questsCompleted")]
    public int QuestsCompleted { get; set; }

    [JsonPropertyName("week")]
    public List<QuestWeekDayDTO> Week { get; set; } = new();

    [JsonPropertyName("badges")]
    public List<QuestBadgeDTO> Badges { get; set; } = new();

    [JsonPropertyName("tiers")]
    public List<QuestTierDTO> Tiers { get; set; } = new();

    [JsonPropertyName("recentWeeks")]
    public List<QuestWeekDTO> RecentWeeks { get; set; } = new();
}

/// <summary>One closed week (Sunday–Saturday) from <c>recentWeeks</c>.</summary>
public sealed class QuestWeekDTO
{
    /// <summary>
    /// Kept as the raw string from the response; no date parsing happens here.
    /// </summary>
    [JsonPropertyName("start")]
    public string Start { get; set; } = string.Empty;

    [JsonPropertyName("quests")]
    public int Quests { get; set; }

    [JsonPropertyName("days")]
    public List<QuestWeekDayDTO> Days { get; set; } = new();
}
