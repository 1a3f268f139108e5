/*
 * Holds one weekday choice for a break schedule, with a fixed day and labels and a selection flag
 * that raises change notifications when toggled.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

public sealed partial class ScheduledBreakDayToggle : ObservableObject
{
    public ScheduledBreakDayToggle(DayOfWeek day, string label, string shortLabel)
    {
        Day = day;
        Label = label;
        ShortLabel = shortLabel;
    }

    public DayOfWeek Day { get; }

    public string Label { get; }

    public string ShortLabel { get; }

    [ObservableProperty]
    private bool _isSelected;
}
