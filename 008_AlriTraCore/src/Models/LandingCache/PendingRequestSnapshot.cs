namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// A pending time request card of the parent overview, with its display texts.
/// </summary>
public sealed class PendingRequestSnapshot
{
    public string RequestId { get; set; } = string.Empty;

    public string ChildUserId { get; set; } = string.Empty;

    public string ChildName { get; set; } = string.Empty;

    public string ProfilePictureUrl { get; set; } = string.Empty;

    /// <summary>"ScreenTime" or "GameTime".</summary>
    public string LimitType { get; set; } = string.Empty;

    public string LimitTypeDisplayText { get; set; } = string.Empty;

    public string RequestedAmountText { get; set; } = string.Empty;

    public string RequestedAmountShortText { get; set; } = string.Empty;

    public string? Reason { get; set; }

    public string ElapsedTimeText { get; set; } = string.Empty;

    public string ActionSummaryText { get; set; } = string.Empty;

    public int RequestedMinutes { get; set; }

    public DateTime CreatedAt { get; set; }

    /// <summary>Stored as written; readers normalize it.</summary>
    public string RequestedScope { get; set; } = string.Empty;
}
