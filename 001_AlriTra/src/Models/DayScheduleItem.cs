/*
 * Holds one day's screen and gaming settings for binding: daily limits in minutes and lists of
 * allowed time windows. When a limit changes, its picker option list is rebuilt if the new value
 * is missing, and then change notifications are raised so the selected option and the summary text
 * refresh. The window collections are the main store. SyncLegacyRange copies the earliest window
 * into the start/end string properties, and RebuildWindowsFromLegacyRange turns those string pairs
 * back into at most one window per kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Models.SchedulePresets;

namespace AlriTra.Models;

public partial class DayScheduleItem : ObservableObject, INotifyPropertyChanged
{
    [ObservableProperty]
    private bool _isExpanded;

    [ObservableProperty]
    private int _scheduleRowRenderTick;

    public bool IsToday { get; set; }

    public string ChevronGlyph => IsExpanded ? "\uE70E" : "\uE70D";

    /// <summary>
    /// Incrementing raises a change notification for ScheduleRowRenderTick even when no other value
    /// has changed.
    /// </summary>
    public void BumpScheduleRowRenderTick()
    {
        ScheduleRowRenderTick++;
    }

    public static List<string> TimeWindowOptions { get; } = GenerateTimeSlots();

    /// <summary>
    /// Makes slots every 30 minutes from 00:00 to 23:30, then adds 23:59 as the last entry, for 49
    /// strings in all.
    /// </summary>
    private static List<string> GenerateTimeSlots()
    {
        var times = new List<string>();
        for (int h = 0; h < 24; h++)
        {
            times.Add($"{h:D2}:00");
            times.Add($"{h:D2}:30");
        }
        times.Add("23:59");
        return times;
    }

    public int Index { get; set; }

    /// <summary>
    /// Starts as the options built for 0 minutes and is replaced by EnsureScreenLimitOptions when a
    /// limit outside the list is set.
    /// </summary>
    private List<DurationOption> _screenLimitOptions = DurationOption.BuildOptions(0);

    private List<DurationOption> _gameLimitOptions = DurationOption.BuildOptions(0);

    public string DayName { get; set; } = string.Empty;
    public string DayAbbreviation { get; set; } = string.Empty;
    public int TotalCount { get; set; } = 7;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GameLimitSummaryText))]
    private int _gameTimeLimitMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScreenLimitSummaryText))]
    private int _screenTimeLimitMinutes;

    [ObservableProperty]
    private string _gameTimeWindowStart = "00:00";

    [ObservableProperty]
    private string _gameTimeWindowEnd = "23:59";

    [ObservableProperty]
    private string _screenTimeWindowStart = "00:00";

    [ObservableProperty]
    private string _screenTimeWindowEnd = "23:59";

    public ObservableCollection<AllowedHourWindow> ScreenWindows { get; } = new();
    public ObservableCollection<AllowedHourWindow> GameWindows { get; } = new();

    public IReadOnlyList<DurationOption> ScreenLimitOptions => _screenLimitOptions;

    public IReadOnlyList<DurationOption> GameLimitOptions => _gameLimitOptions;

    public string ScreenLimitSummaryText =>
        FormatLimitSummary(ScreenTimeLimitMinutes, "screen");

    public string GameLimitSummaryText =>
        FormatLimitSummary(GameTimeLimitMinutes, "gaming");

    /// <summary>
    /// Zero or negative gives "No screen limit"; 90 gives "1h 30m screen"; 120 gives "2h gaming";
    /// 45 gives "45m screen".
    /// </summary>
    private static string FormatLimitSummary(int minutes, string label)
    {
        if (minutes <= 0)
            return "No " + label + " limit";

        var hours = minutes / 60;
        var mins = minutes % 60;
        var text = hours > 0
            ? mins > 0 ? $"{hours}h {mins}m" : $"{hours}h"
            : $"{mins}m";
        return text + " " + label;
    }

    public DurationOption GameTimeLimitOption
    {
        // When no option matches the current minutes, the getter falls back to the first option in
        // the list.
        get => GameLimitOptions.FirstOrDefault(option => option.Minutes == GameTimeLimitMinutes)
               ?? GameLimitOptions.First();
        set
        {
            // The setter writes only when the minutes differ, so picking the already selected
            // option raises no change.
            if (value.Minutes != GameTimeLimitMinutes)
            {
                GameTimeLimitMinutes = value.Minutes;
            }
        }
    }

    public DurationOption ScreenTimeLimitOption
    {
        get => ScreenLimitOptions.FirstOrDefault(option => option.Minutes == ScreenTimeLimitMinutes)
               ?? ScreenLimitOptions.First();
        set
        {
            if (value.Minutes != ScreenTimeLimitMinutes)
            {
                ScreenTimeLimitMinutes = value.Minutes;
            }
        }
    }

    public ObservableCollection<AllowedHourWindow> WindowsFor(bool isGame) => isGame ? GameWindows : ScreenWindows;

    /// <summary>
    /// Replaces the windows in place so bound views keep the same collection, adds them sorted by
    /// StartMinutes, and then mirrors the earliest one into the string range.
    /// </summary>
    public void ReplaceWindows(bool isGame, IEnumerable<AllowedHourWindow> windows)
    {
        var target = WindowsFor(isGame);
        target.Clear();
        foreach (var window in windows.OrderBy(w => w.StartMinutes))
        {
            target.Add(window);
        }

        SyncLegacyRange(isGame);
    }

    public void SyncLegacyRange(bool isGame)
    {
        var target = WindowsFor(isGame);
        // An empty list maps to the full day, 00:00 to 23:59. Only the first window is copied.
        var start = target.Count > 0 ? target[0].StartText : "00:00";
        var end = target.Count > 0 ? target[0].EndText : "23:59";

        if (isGame)
        {
            GameTimeWindowStart = start;
            GameTimeWindowEnd = end;
        }
        else
        {
            ScreenTimeWindowStart = start;
            ScreenTimeWindowEnd = end;
        }
    }

    public void RebuildWindowsFromLegacyRange()
    {
        // The screen windows are rebuilt before the game windows, and each call also resyncs its
        // own string range.
        ReplaceWindows(false, BuildSingleWindow(ScreenTimeWindowStart, ScreenTimeWindowEnd));
        ReplaceWindows(true, BuildSingleWindow(GameTimeWindowStart, GameTimeWindowEnd));
    }

    /// <summary>
    /// Yields nothing for an unparseable or zero-length range, or for a start of 0 with an end at
    /// 1439 or later (23:59 is minute 1439), so a full-day range produces an empty list.
    /// </summary>
    private static IEnumerable<AllowedHourWindow> BuildSingleWindow(string start, string end)
    {
        var startMinutes = AllowedHourWindow.TryParse(start);
        var endMinutes = AllowedHourWindow.TryParse(end);
        if (startMinutes == null || endMinutes == null)
        {
            yield break;
        }

        if (startMinutes == endMinutes)
        {
            yield break;
        }

        if (startMinutes == 0 && endMinutes >= 1439)
        {
            yield break;
        }

        yield return new AllowedHourWindow(startMinutes.Value, endMinutes.Value);
    }

    /// <summary>
    /// Keeps the current list when it already holds the value; otherwise it rebuilds the list
    /// around it so the option getter can find a match.
    /// </summary>
    private void EnsureScreenLimitOptions(int minutes)
    {
        if (ScreenLimitOptions.Any(option => option.Minutes == minutes))
        {
            return;
        }

        _screenLimitOptions = DurationOption.BuildOptions(minutes);
    }

    private void EnsureGameLimitOptions(int minutes)
    {
        if (GameLimitOptions.Any(option => option.Minutes == minutes))
        {
            return;
        }

        _gameLimitOptions = DurationOption.BuildOptions(minutes);
    }

    partial void OnIsExpandedChanged(bool value) => OnPropertyChanged(nameof(ChevronGlyph));

    /// <summary>
    /// The list is rebuilt before GameTimeLimitOption is notified, so the getter sees an option
    /// matching the new minutes.
    /// </summary>
    partial void OnGameTimeLimitMinutesChanged(int value)
    {
        EnsureGameLimitOptions(value);
        OnPropertyChanged(nameof(GameLimitOptions));
        OnPropertyChanged(nameof(GameTimeLimitOption));
    }

    partial void OnScreenTimeLimitMinutesChanged(int value)
    {
        EnsureScreenLimitOptions(value);
        OnPropertyChanged(nameof(ScreenLimitOptions));
        OnPropertyChanged(nameof(ScreenTimeLimitOption));
    }
}

/// <summary>
/// Formats a minute count: 0 or less gives "0h", 120 gives "2h", 65 gives "1h 05m", and 45 gives
/// "0h 45m".
/// </summary>
public sealed class DailyLimitOption
{
    public DailyLimitOption(int minutes)
    {
        Minutes = minutes;
    }

    public int Minutes { get; }

    public string DisplayText => FormatDuration(Minutes);

    public static string FormatDuration(int totalMinutes)
    {
        if (totalMinutes <= 0)
        {
            return "0h";
        }

        var hours = totalMinutes / 60;
        var minutes = totalMinutes % 60;
        return minutes == 0 ? $"{hours}h" : $"{hours}h {minutes:D2}m";
    }
}
