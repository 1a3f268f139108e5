namespace AlriTra.Helpers;

/// <summary>Scales the weekly usage chart: picks a round axis top from the week's tallest day, labels the gridlines,
/// splits each day's bar into game time and the rest of screen time, and works out the daily average.</summary>
public static class WeeklyChartScale
{
    /// <summary>How many equal steps the chart's axis is divided into.</summary>
    public const int Steps = 4;

    /// <summary>Candidate minutes per axis step. The axis top is the first of these
    /// times <see cref="Steps"/> that is at least as tall as the week's tallest day.</summary>
    private static readonly int[] StepMinutes = [15, 60, 120, 180, 240, 360];

    /// <summary>The number of minutes the chart's axis is topped out at: the first candidate step times
    /// <see cref="Steps"/> that fits <paramref name="maxMinutes"/>, or the largest one when none fits.</summary>
    public static int AxisMaxMinutes(double maxMinutes)
    {
        // Candidates are tried smallest first, so the first fit is the tightest round axis. A
        // 70-minute day skips 60 (15×4) and lands on 240 (60×4).
        foreach (int stepMinutes in StepMinutes)
        {
            int axisMaxMinutes = stepMinutes * Steps;
            if (axisMaxMinutes >= maxMinutes)
            {
                return axisMaxMinutes;
            }
        }

        // A day taller than every candidate axis is capped at the largest one.
        int[] everyStep = StepMinutes;

        // With the largest step of 360 the axis tops out at 1440 minutes, a full day, so taller
        // values are drawn clipped.
        return everyStep[everyStep.Length - 1] * Steps;
    }

    /// <summary>One label per step, top-down, falling from the axis top; zero itself is not labelled.</summary>
    public static IReadOnlyList<string> AxisLabels(int axisMaxMinutes)
    {
        // Every candidate axis top is a multiple of Steps, so this division is exact. Example: 240
        // gives 60-minute steps and labels "4h", "3h", "2h", "1h".
        int stepMinutes = axisMaxMinutes / Steps;
        string[] labels = new string[Steps];

        for (int index = 0; index < Steps; index++)
        {
            labels[index] = FormatAxisMinutes(axisMaxMinutes - (index * stepMinutes));
        }

        return labels;
    }

    /// <summary>
    /// Whole hours read as hours and anything else as minutes, so a 60-minute axis is labelled
    /// "1h", "45m", "30m", "15m".
    /// </summary>
    private static string FormatAxisMinutes(int minutes) =>
        minutes % 60 == 0 ? $"{minutes / 60}h" : $"{minutes}m";

    /// <summary>Splits a day's screen time and game time (in hours, where screen time includes game time) into the bar's total
    /// and its two drawn segments: gameplay, then the rest of screen time. Returns MINUTES.</summary>
    public static (double TotalMinutes, double GameMinutes, double OtherMinutes) Split(double screenHours, double gameHours)
    {
        // Negative hours count as zero.
        double screenMinutes = Math.Max(0d, screenHours) * 60d;
        // Screen time is meant to include game time. If game time reads larger, the total is
        // raised to match it rather than the game segment being cut.
        double gameMinutes = Math.Max(0d, gameHours) * 60d;

        // Clamped so the screen-time segment can never be negative, even against rounded data.
        double totalMinutes = Math.Max(screenMinutes, gameMinutes);

        return (totalMinutes, gameMinutes, totalMinutes - gameMinutes);
    }

    /// <summary>The week's per-day average of the bar totals, in minutes; zero for an empty week or an average under a minute.</summary>
    public static double AverageMinutes(IReadOnlyCollection<AlriTra.Models.WeeklyBarPoint> points)
    {
        if (points.Count == 0)
        {
            return 0d;
        }

        // Each day is averaged through Split, so the average uses the same clamped totals the bars
        // show.
        double averageMinutes = points.Average(point => Split(point.ScreenTimeHours, point.GameTimeHours).TotalMinutes);

        return averageMinutes < 1d ? 0d : averageMinutes;
    }

    /// <summary>The chart's average line text: <paramref name="averageMinutes"/> as a compact duration
    /// (via <see cref="ChildOverviewHeroFormatter.Compact"/>), e.g. "Average 1h 40m a day",
    /// or an empty string when the average is under a minute.</summary>
    public static string AverageText(double averageMinutes)
    {
        // Written as a negated comparison so that NaN also yields an empty string.
        if (!(averageMinutes >= 1d))
        {
            return string.Empty;
        }

        return $"Average {ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(averageMinutes))} a day";
    }
}
