namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// A quest (chore) and its time reward, as shown on the child overview.
/// </summary>
public sealed class ChoreRewardSnapshot
{
    public string Id { get; set; } = string.Empty;

    public string ChildUserId { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string RewardLimitType { get; set; } = string.Empty;

    public int RewardMinutes { get; set; }

    public string Status { get; set; } = string.Empty;

    public string? RejectionReason { get; set; }

    public string? ApprovalFeedback { get; set; }

    public DateTime? RewardGrantedAt { get; set; }

    public DateTime CreatedAt { get; set; }

    public string ChildName { get; set; } = string.Empty;

    public DateTime? CompletedAt { get; set; }
}
