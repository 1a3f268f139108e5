/*
 * Holds the observable state of a break timer: its settings, break and pause flags, remaining
 * times and durations. The toolkit generates a notifying property for each field, and the
 * NotifyPropertyChangedFor attributes also raise change events for the computed progress
 * properties below, so a bound progress bar refreshes whenever an input changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Contracts.Services;

public partial class BreakTimerData : ObservableObject
{
    [ObservableProperty]
    private bool _activateBreakTimer;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ProgressMaximum), nameof(ProgressValue))]
    private int _gameTimeInterval;

    [ObservableProperty]
    private int _breakTimeWarningInterval;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ProgressMaximum), nameof(ProgressValue))]
    private int _breakInterval;

    [ObservableProperty]
    private bool _hasBeenWarned;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ProgressMaximum), nameof(ProgressValue))]
    private bool _isBreak;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ProgressMaximum), nameof(ProgressValue))]
    private bool _isBreakDirty;

    [ObservableProperty]
    private bool _isDisabled;

    [ObservableProperty]
    private bool _isPaused;

    [ObservableProperty]
    private TimeSpan _remainingGameTime = TimeSpan.Zero;

    [ObservableProperty]
    private TimeSpan _remainingBrakeTime = TimeSpan.Zero;

    /// <summary>
    /// Only ProgressValue is notified here, because ProgressMaximum does not read GameDuration.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ProgressValue))]
    private TimeSpan _gameDuration = TimeSpan.Zero;

    [ObservableProperty]
    private TimeSpan _earlyBreakDuration = TimeSpan.Zero;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(BreakProgressMinutes), nameof(ProgressValue))]
    private TimeSpan _breakDuration = TimeSpan.Zero;

    [ObservableProperty]
    private bool _isBreakTimerVisible;

    [ObservableProperty]
    private string _breakTimeText = "";

    public double BreakProgressMinutes => Math.Max(0, BreakDuration.TotalMinutes);

    /// <summary>
    /// The bar is scaled to BreakInterval only during a break that is not dirty; otherwise it uses
    /// GameTimeInterval.
    /// </summary>
    public double ProgressMaximum => IsBreak && !IsBreakDirty ? BreakInterval : GameTimeInterval;

    /// <summary>
    /// A dirty break fills the bar (value equals GameTimeInterval). In a break with BreakInterval
    /// 15 and BreakDuration 5 minutes, this gives 5 of 15. Negative durations clamp to 0.
    /// </summary>
    public double ProgressValue => IsBreakDirty ? GameTimeInterval : IsBreak ? BreakProgressMinutes : Math.Max(0, GameDuration.TotalMinutes);
}
