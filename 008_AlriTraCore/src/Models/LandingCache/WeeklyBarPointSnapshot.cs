namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// One day of the weekly usage chart.
/// </summary>
public sealed class WeeklyBarPointSnapshot
{
    public string DayLabel { get; set; } = string.Empty;

    public double ScreenTimeHours { get; set; }

    public double GameTimeHours { get; set; }
}
