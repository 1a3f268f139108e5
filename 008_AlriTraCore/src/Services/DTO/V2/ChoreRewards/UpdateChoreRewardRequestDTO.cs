namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// Full update body: title, minutes and limit type default to empty or zero when not set.
/// </summary>
public sealed class UpdateChoreRewardRequestDTO
{
    public string FamilyId { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public int RewardMinutes { get; set; }

    public string LimitType { get; set; } = string.Empty;

    public string? EffortTier { get; set; }

    public string? Repeat { get; set; }

    /// <summary>When set, reassigns the chore to another child in the family (schedules must still include that child).</summary>
    public string? ReassignedChildUserId { get; set; }
}
