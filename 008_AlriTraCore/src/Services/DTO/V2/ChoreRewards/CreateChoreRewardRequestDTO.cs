namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// Body for a new chore; the child is named in the path and the family travels here. Title,
/// minutes and limit type default to empty or zero when not set.
/// </summary>
public sealed class CreateChoreRewardRequestDTO
{
    public string FamilyId { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public int RewardMinutes { get; set; }

    public string LimitType { get; set; } = string.Empty;

    public string? EffortTier { get; set; }

    public string? Repeat { get; set; }
}
