namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// The child's break timer, with durations stored as ticks.
/// </summary>
public sealed class BreakTimerSnapshot
{
    public long RemainingTicks { get; set; }

    public long TotalTicks { get; set; }

    public double Progress { get; set; }

    public string ProgressText { get; set; } = string.Empty;

    public bool IsActive { get; set; }
}
