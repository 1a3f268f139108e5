namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// One member card of the parent overview.
/// </summary>
public sealed class FamilyMemberCardSnapshot
{
    public string UserId { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Role { get; set; } = string.Empty;

    public string ProfilePictureUrl { get; set; } = string.Empty;

    public double ScreenTimeProgress { get; set; }

    public string ScreenTimeText { get; set; } = string.Empty;

    /// <summary>Null in snapshots written before the flag was stored.</summary>
    public bool? HasScreenTimeLimit { get; set; }

    public double ScreenUsageMinutes { get; set; }

    public double GameTimeProgress { get; set; }

    public string GameTimeText { get; set; } = string.Empty;

    /// <summary>Null in snapshots written before the flag was stored.</summary>
    public bool? HasGameTimeLimit { get; set; }

    public double GameUsageMinutes { get; set; }

    public double? ScreenLimitMinutes { get; set; }

    public double? GameLimitMinutes { get; set; }

    /// <summary>The day the usage minutes belong to.</summary>
    public DateTime UsageDay { get; set; }

    public int PendingQuestApprovalCount { get; set; }

    /// <summary>The flag as saved; readers re-check it against the pause's last day.</summary>
    public bool IsTimeBankPaused { get; set; }

    public DateOnly? TimeBankPausedThroughDate { get; set; }

    public bool IsActiveInOtherFamily { get; set; }

    public string ActiveFamilyName { get; set; } = string.Empty;
}
