namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// A child's request for more time, pending or answered.
/// </summary>
public sealed class TimeExtensionRequestSnapshot
{
    public string RequestId { get; set; } = string.Empty;

    public string ChildUserId { get; set; } = string.Empty;

    /// <summary>"ScreenTime" or "GameTime".</summary>
    public string LimitType { get; set; } = string.Empty;

    public int RequestedMinutes { get; set; }

    public int? ApprovedMinutes { get; set; }

    public string? Reason { get; set; }

    public string Status { get; set; } = string.Empty;

    public DateTime CreatedAt { get; set; }

    public DateTime? RespondedAt { get; set; }
}
