using AlriTra.Core.Helpers;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Helpers;
using AlriTra.ViewModels;

namespace AlriTra.Models;

/// <summary>
/// One child's row on the family Overview dashboard: the weekly summary with its numbers
/// already formatted for display.
///
/// <para>Kept out of <c>OverviewViewModel</c> so the formatting can be tested on its own.</para></summary>
public sealed class WeeklySummaryView
{
    /// <summary>The mini chart's total rendered height. Every bar height is scaled against it.</summary>
    public const double MiniChartHeight = 28;

    /// <summary>Builds the row from one child's weekly summary. <paramref name="familyPeakMinutes"/>
    /// is the common scale for the mini chart (see <see cref="PeakDayMinutes"/>).</summary>
    public WeeklySummaryView(OverviewWeeklySummaryDTO summary, double familyPeakMinutes)
    {
        ChildUserId = summary.ChildUserId;

        var screenThisWeek = summary.ThisWeek.ScreenTimeMinutes;
        var gameThisWeek = summary.ThisWeek.GameTimeMinutes;

        // Both totals feed the flag, so a week with only gaming still counts as having data; only
        // a zero in both shows the empty row.
        HasData = screenThisWeek + gameThisWeek > 0;

        ScreenTotalText = ChildSummaryViewModel.FormatDurationMinutes(screenThisWeek);
        GameTotalText = ChildSummaryViewModel.FormatDurationMinutes(gameThisWeek);

        ScreenPreviousText = $"Previous 7 days: {ChildSummaryViewModel.FormatDurationMinutes(summary.PreviousWeek.ScreenTimeMinutes)}";
        GamePreviousText = $"Previous 7 days: {ChildSummaryViewModel.FormatDurationMinutes(summary.PreviousWeek.GameTimeMinutes)}";

        // The change text is built from the previous-week minutes as well as the percent, because
        // a zero or missing previous week has no meaningful percent.
        ScreenChangeText = FormatChange(summary.ScreenTimeChangePercent, screenThisWeek, summary.PreviousWeek.ScreenTimeMinutes);
        GameChangeText = FormatChange(summary.GameTimeChangePercent, gameThisWeek, summary.PreviousWeek.GameTimeMinutes);

        // The compact one-line read for the profile row — screen time this week, with the change
        // inline. The seven-day chart carries the per-day shape; this is the headline.
        RowChangeText = summary.ScreenTimeChangePercent is 0 or null
            ? ScreenChangeText
            : $"{ScreenChangeText} vs last week";

        // Gaming sits in the caption because the row's headline change line already speaks to
        // screen time.
        RowCaption = HasData ? $"Gaming {GameTotalText}" : "No screen time this week";

        // Every bar is scaled by the same family peak, so children's charts compare directly
        // instead of each filling the full height.
        MiniBars = summary.Days.Select(day => ToMiniBar(day, familyPeakMinutes)).ToList();

        TopApps = summary.TopApps is null
            ? []
            : ChildSummaryViewModel.MapTopApps(new TopAppsTodayDTO { Apps = summary.TopApps });

        // The top-apps empty state is double-barrelled: either the plan doesn't include app-level
        // usage, or the child has genuinely been doing nothing.
        TopAppsNote = summary.TopApps is null
            ? "App-level usage is part of the Family plan."
            : TopApps.Count switch
            {
                0 => TopAppsEmptyText,
                < WeeklyTopAppsCount => $"Only {TopApps.Count} {(TopApps.Count == 1 ? "app" : "apps")} used this week.",
                _ => string.Empty,
            };
    }

    /// <summary>How many apps the weekly "Top apps" list is expected to show; fewer than this
    /// gets a short note.</summary>
    internal const int WeeklyTopAppsCount = 3;

    /// <summary>The "Top apps" empty state when the child genuinely had no app usage this week.</summary>
    internal const string TopAppsEmptyText = "No app usage recorded this week yet.";

    public string ChildUserId { get; }
    public bool HasData { get; }
    public bool IsEmpty => !HasData;

    public string ScreenTotalText { get; }
    public string GameTotalText { get; }

    public string ScreenPreviousText { get; }
    public string GamePreviousText { get; }

    public string ScreenChangeText { get; }
    public string GameChangeText { get; }

    public bool HasScreenChange => ScreenChangeText.Length > 0;
    public bool HasGameChange => GameChangeText.Length > 0;

    public string RowChangeText { get; }
    public string RowCaption { get; }

    public IReadOnlyList<WeeklyMiniBar> MiniBars { get; }

    public IReadOnlyList<ChildTopAppItem> TopApps { get; }
    public bool HasTopApps => TopApps.Count > 0;
    public string TopAppsNote { get; }

    /// <summary>The busiest single day across the whole family's weeks (in minutes) — the common
    /// scale every mini chart is measured against, so a child's light week next to a busy one's
    /// reads as "less" rather than filling the same vertical space.</summary>
    public static double PeakDayMinutes(IEnumerable<OverviewWeeklySummaryDTO> summaries)
    {
        // Each day contributes the larger of its screen and game minutes, and DefaultIfEmpty keeps
        // Max from throwing when no child has any days.
        double peak = summaries
            .SelectMany(summary => summary.Days)
            .Select(day => Math.Max(day.GetEffectiveScreenMinutes(), day.GetEffectiveGameMinutes()))
            .DefaultIfEmpty(0)
            .Max();

        // Floors the peak at 1 so the bar scaling never divides by zero; with no usage every bar
        // then comes out at 0 height.
        return peak > 0 ? peak : 1;
    }

    internal static string FormatChange(int? percent, int currentMinutes, int previousMinutes)
    {
        // With no previous usage a percent can't be trusted, so the text falls back to a plain
        // word: zero both weeks reads "No change", any use now reads "New this week".
        if (previousMinutes <= 0)
        {
            return currentMinutes <= 0 ? "No change" : "New this week";
        }

        // A null percent with a real previous week yields an empty string, which hides the change
        // through HasScreenChange / HasGameChange.
        return percent switch
        {
            > 0 => $"↑ {percent}%",
            0 => "Same as last week",
            < 0 => $"↓ {-percent}%",
            _ => string.Empty,
        };
    }

    private static WeeklyMiniBar ToMiniBar(OverviewDailyUsageDTO day, double familyPeakMinutes)
    {
        // Minutes go in as hours because Split works in hours; its parts come back in minutes,
        // so they are divided by the peak as it stands.
        var (_, gamingHeight, otherHeight) = WeeklyChartScale.Split(
            day.GetEffectiveScreenMinutes() / 60.0,
            day.GetEffectiveGameMinutes() / 60.0);

        // Example: 1 h (60 min) of other use against a peak of 120 min gives 60 / 120 × 28 = 14 px.
        return new WeeklyMiniBar(
            otherHeight / familyPeakMinutes * MiniChartHeight,
            gamingHeight / familyPeakMinutes * MiniChartHeight);
    }
}

/// <summary>One day's mini chart, as two pre-measured bar heights (in pixels against
/// <see cref="WeeklySummaryView.MiniChartHeight"/>).</summary>
public sealed record WeeklyMiniBar(double OtherHeight, double GamingHeight);
