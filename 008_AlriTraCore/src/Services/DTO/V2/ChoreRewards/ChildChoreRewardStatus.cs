namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// Chore statuses as <see cref="ChoreRewardDTO.Status"/> spells them.
/// </summary>
public enum ChildChoreRewardStatus
{
    /// <summary>Turned in by the child, waiting for a parent's decision.</summary>
    PendingApproval,
}
