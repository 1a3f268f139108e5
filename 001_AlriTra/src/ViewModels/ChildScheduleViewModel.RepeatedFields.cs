/*
 * Holds the bindable state of a child's schedule screen: limit toggles, enforcement settings,
 * weekly allowance minutes, the selected rules tab, the toast, and today's usage text. The
 * CommunityToolkit source generator turns each annotated field into a public property that raises
 * PropertyChanged when set. NotifyPropertyChangedFor also raises notifications for the computed
 * members it names, so their bindings re-read them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Models;
using AlriTra.Contracts.ViewModels;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Setting this also notifies HasScheduledBreaks, so bindings to that member refresh whenever
    /// this flag changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScheduledBreaks))]
    private bool _hasNoScheduledBreaks;

    [ObservableProperty]
    private bool _isScheduleToastVisible;

    [ObservableProperty]
    private string _scheduleToastTitle;

    /// <summary>
    /// A new detail text also re-raises HasScheduleToastDetail, so bindings to that member track
    /// the text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScheduleToastDetail))]
    private string _scheduleToastDetail;

    [ObservableProperty]
    private bool _isBreakTimerExpanded;

    [ObservableProperty]
    private bool _masterLimitsEnabled;

    [ObservableProperty]
    private bool _dailyLimitsEnabled;

    /// <summary>
    /// Flipping the weekly allowance re-notifies IsValid, CanSave and HasWeeklyAllowanceError, so
    /// the save state and error display refresh right away.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsValid))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    private bool _weeklyAllowanceEnabled;

    [ObservableProperty]
    private bool _allowedHoursEnabled;

    [ObservableProperty]
    private string _dailyEnforcement;

    [ObservableProperty]
    private string _weeklyEnforcement;

    [ObservableProperty]
    private string _allowedHoursEnforcement;

    [ObservableProperty]
    private int _allowedHoursWindowCap;

    /// <summary>
    /// A change raises PropertyChanged for WeeklyScreenMinutes and then for each of the four named
    /// members. For example, going from 120 to 90 refreshes the validation members and
    /// WeeklyScreenOption.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsValid))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    [NotifyPropertyChangedFor(nameof(WeeklyScreenOption))]
    private int _weeklyScreenMinutes;

    /// <summary>
    /// Works like the screen minutes field, with WeeklyGameOption in place of WeeklyScreenOption.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsValid))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    [NotifyPropertyChangedFor(nameof(WeeklyGameOption))]
    private int _weeklyGameMinutes;

    /// <summary>
    /// A tab switch notifies all three IsXTabSelected members, so the old tab's flag and the new
    /// tab's flag update together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLimitsTabSelected))]
    [NotifyPropertyChangedFor(nameof(IsAllowedHoursTabSelected))]
    [NotifyPropertyChangedFor(nameof(IsBreaksTabSelected))]
    private RulesTab _selectedRulesTab;

    [ObservableProperty]
    private int _unsavedChangeCount;

    [ObservableProperty]
    private string _todayHeadingText;

    [ObservableProperty]
    private double _todayScreenProgress;

    [ObservableProperty]
    private double _todayGameProgress;

    [ObservableProperty]
    private string _todayScreenLeftText;

    [ObservableProperty]
    private string _todayGameLeftText;

    [ObservableProperty]
    private string _todayScreenUsedText;

    [ObservableProperty]
    private string _todayGameUsedText;

    [ObservableProperty]
    private string _weeklyCeilingFooterText;

    [ObservableProperty]
    private string _timeBankChipText;

    [ObservableProperty]
    private bool _hasNextBreak;

    [ObservableProperty]
    private string _nextBreakLeadText;
}
