namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// A child's screen or game time for today. Durations are stored as ticks so they round-trip
/// exactly; the schedule bounds are "HH:mm" texts and may be null.
/// </summary>
public sealed class TimeUsageSnapshot
{
    public long TimeUsedTicks { get; set; }

    public long TimeLimitTicks { get; set; }

    public double TimeProgress { get; set; }

    public string TimeProgressText { get; set; } = string.Empty;

    public bool IsUsingTimeBank { get; set; }

    public string TimeBankStatusText { get; set; } = string.Empty;

    public bool HasLoadedLimits { get; set; }

    public string? ScheduleStart { get; set; }

    public string? ScheduleEnd { get; set; }
}
