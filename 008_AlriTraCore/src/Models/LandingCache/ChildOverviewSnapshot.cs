using AlriTra.Core.Services.DTO.V2.Overview;

namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// The child overview as last rendered, shown at once on the next visit. A module's fields are
/// null when that module had not loaded, so a cached page never shows placeholder data as real.
/// </summary>
public sealed class ChildOverviewSnapshot
{
    public CachePartitionMetadata Partition { get; set; } = new();

    public string GreetingTitle { get; set; } = string.Empty;

    public string CurrentDate { get; set; } = string.Empty;

    /// <summary>Allowance module.</summary>
    public TimeUsageSnapshot? ScreenTime { get; set; }

    /// <summary>Allowance module.</summary>
    public TimeUsageSnapshot? GameTime { get; set; }

    public BreakTimerSnapshot? BreakTimer { get; set; }

    public List<WeeklyBarPointSnapshot>? WeeklyBarPoints { get; set; }

    public OverviewWeeklySummaryDTO? WeeklySummary { get; set; }

    public List<ChoreRewardSnapshot>? AvailableChores { get; set; }

    /// <summary>Requests module, with <see cref="HistoryRequests"/>.</summary>
    public List<TimeExtensionRequestSnapshot>? PendingRequests { get; set; }

    public List<TimeExtensionRequestSnapshot>? HistoryRequests { get; set; }

    /// <summary>Null when no time bank balance was known.</summary>
    public int? TimeBankScreenMinutes { get; set; }

    public int? TimeBankGameMinutes { get; set; }

    /// <summary>The flag as saved; readers re-check it against the pause's last day.</summary>
    public bool TimeBankPaused { get; set; }

    public DateOnly? TimeBankPausedThroughDate { get; set; }

    public bool HasAllowanceModule => ScreenTime is not null || GameTime is not null;

    public bool HasWeeklyUsageModule => WeeklyBarPoints is not null;

    public bool HasChoresModule => AvailableChores is not null;

    public bool HasRequestsModule => PendingRequests is not null || HistoryRequests is not null;

    public bool HasAnyModule => HasAllowanceModule || HasWeeklyUsageModule || HasChoresModule || HasRequestsModule;
}
