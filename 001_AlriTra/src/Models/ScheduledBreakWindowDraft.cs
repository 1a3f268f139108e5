using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

/// <summary>
/// One daily break rule before save.
/// End time at or before start crosses past midnight into the next morning.
/// </summary>
public sealed partial class ScheduledBreakWindowDraft : ObservableObject
{
    public ScheduledBreakWindowDraft(string from, string to)
    {
        _from = from;
        _to = to;
    }

    [ObservableProperty]
    private string _from;

    [ObservableProperty]
    private string _to;

    [ObservableProperty]
    private string _note = string.Empty;

    [ObservableProperty]
    private bool _canRemove = true;

    /// <summary>
    /// Unparsable text falls back to 0, i.e. midnight.
    /// </summary>
    public int StartMinutes => AllowedHourWindow.TryParse(From) ?? 0;

    public int EndMinutes => AllowedHourWindow.TryParse(To) ?? 0;

    /// <summary>
    /// Equal start and end count as crossing, giving a full 24-hour window.
    /// </summary>
    public bool CrossesMidnight => EndMinutes <= StartMinutes;

    /// <summary>
    /// Example: 22:00 to 06:00 gives 1440 - 1320 + 360 = 480 minutes.
    /// </summary>
    public int DurationMinutes =>
        CrossesMidnight ? (24 * 60 - StartMinutes + EndMinutes) : (EndMinutes - StartMinutes);

    public string RangeText => $"{From} – {To}";

    /// <summary>
    /// Copies only the times; Note and CanRemove return to their defaults.
    /// </summary>
    public ScheduledBreakWindowDraft Clone() => new(From, To);
}
