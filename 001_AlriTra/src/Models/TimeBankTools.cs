/*
 * Backs a parent's time bank panel for one child: it shows game and screen time balances, adds
 * minutes through ITimeBankService and lists past entries. Attach must be called first, because it
 * stores the family and child ids that every service call needs and seeds the balances from the
 * child group. An add takes its amount from a preset or from a custom value, checks it against a 1
 * to 480 minute range, and then refreshes the balances from the server. History is reloaded
 * separately into an observable collection, newest first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Helpers;

namespace AlriTra.Models;

/// <summary>
/// In-child-detail parental time banking tools: balance cards, an amount-first add panel and a
/// history list. Amounts come from a fixed preset list plus a custom entry.
/// Server state is refreshed after each action.
/// </summary>
public partial class TimeBankTools : ObservableObject
{
    /// <summary>
    /// Limit type keys are sent to the service as they are and compared with AddLimitType to drive
    /// the two radio flags.
    /// </summary>
    public const string GameTime = "GameTime";
    public const string ScreenTime = "ScreenTime";

    /// <summary>
    /// Its 0 minutes are never added, since ResolvedMinutes reads CustomMinutes when this instance
    /// is selected. It is recognised by reference, not by value.
    /// </summary>
    public static readonly TimeExtensionAmountOption CustomAmountOption = new(0, "Custom amount");

    /// <summary>Presets plus Custom. Custom is always last and is the only option accepting entry.</summary>
    public IReadOnlyList<TimeExtensionAmountOption> AmountOptions { get; } =
        TimeExtensionAmountOption.Presets.Append(CustomAmountOption).ToArray();

    /// <summary>
    /// Adding or clearing rows does not raise HasHistory, so LoadHistoryAsync raises it by hand.
    /// </summary>
    public ObservableCollection<TimeBankHistoryRowDisplay> HistoryRows { get; } = new();

    private readonly ITimeBankService _timeBankService;
    /// <summary>
    /// The ids stay null until Attach, and IsReady stays false until then.
    /// </summary>
    private string? _familyId;
    private string? _childUserId;

    [ObservableProperty] private string _childName = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(GameTimeBalanceText))]
    private int _gameTimeBalanceMinutes;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ScreenTimeBalanceText))]
    private int _screenTimeBalanceMinutes;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(GameTimeWeeklyText))]
    private int _gameTimeThisWeekMinutes;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ScreenTimeWeeklyText))]
    private int _screenTimeThisWeekMinutes;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsScreenTimeSelected), nameof(IsGameTimeSelected))]
    private string _addLimitType = ScreenTime;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanSubmitAdd))]
    private bool _isAdding;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCustomAmount), nameof(ResolvedMinutes), nameof(CanSubmitAdd))]
    private TimeExtensionAmountOption _selectedAmountOption = TimeExtensionAmountOption.Presets[1];
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ResolvedMinutes), nameof(CanSubmitAdd))]
    private int _customMinutes = TimeExtensionAmountOption.Presets[1].Minutes;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStatus))]
    private string? _statusMessage;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsPaused))] private string _pausedText = string.Empty;

    public TimeBankTools(ITimeBankService timeBankService) => _timeBankService = timeBankService;

    public bool IsPaused => !string.IsNullOrEmpty(PausedText);
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public bool HasStatus => !string.IsNullOrEmpty(StatusMessage);
    public bool HasHistory => HistoryRows.Count > 0;
    /// <summary>
    /// Neither id raises change notifications, so Attach raises IsReady and CanSubmitAdd itself.
    /// </summary>
    public bool IsReady => !string.IsNullOrEmpty(_familyId) && !string.IsNullOrEmpty(_childUserId);

    public string GameTimeBalanceText => QuestFormat.Duration(GameTimeBalanceMinutes);
    public string ScreenTimeBalanceText => QuestFormat.Duration(ScreenTimeBalanceMinutes);
    public string GameTimeWeeklyText => QuestFormat.WeeklyDelta(GameTimeThisWeekMinutes);
    public string ScreenTimeWeeklyText => QuestFormat.WeeklyDelta(ScreenTimeThisWeekMinutes);

    /// <summary>
    /// Two-way radio bindings use these setters. Setting true selects the type, and setting false
    /// never clears it (see SelectType).
    /// </summary>
    public bool IsScreenTimeSelected { get => AddLimitType == ScreenTime; set => SelectType(value, ScreenTime); }
    public bool IsGameTimeSelected { get => AddLimitType == GameTime; set => SelectType(value, GameTime); }

    public bool IsCustomAmount => ReferenceEquals(SelectedAmountOption, CustomAmountOption);
    public int ResolvedMinutes => IsCustomAmount ? CustomMinutes : SelectedAmountOption.Minutes;
    /// <summary>
    /// The 1 to 480 range matters mainly for custom entry. A custom value of 500 or 0 disables
    /// submit, while every preset (15 to 120) passes.
    /// </summary>
    public bool CanSubmitAdd => IsReady && !IsAdding && ResolvedMinutes is >= 1 and <= 480;

    /// <summary>
    /// Seeds the balances from data already loaded for the child group, with no server call. Paused
    /// text and history are only filled by RefreshAsync and LoadHistoryAsync.
    /// </summary>
    public void Attach(string familyId, ChoreRewardChildGroup child)
    {
        _familyId = familyId;
        _childUserId = child.UserId;
        ChildName = child.Name;
        ApplyBalances(child.GameTimeBalanceMinutes, child.ScreenTimeBalanceMinutes,
            child.GameTimeThisWeekMinutes, child.ScreenTimeThisWeekMinutes);
        OnPropertyChanged(nameof(IsReady));
        OnPropertyChanged(nameof(CanSubmitAdd));
    }

    /// <summary>Reset the add form to screen time and the default preset amount.</summary>
    public void ResetAddForm()
    {
        AddLimitType = ScreenTime;
        SelectedAmountOption = TimeExtensionAmountOption.Presets[1];
        // Set explicitly because OnSelectedAmountOptionChanged does not run when the option is
        // already Presets[1], which would leave a stale custom value.
        CustomMinutes = SelectedAmountOption.Minutes;
        ErrorMessage = null;
    }

    /// <summary>Add time and refresh. Returns true when the panel can close.</summary>
    public async Task<bool> AddAsync()
    {
        if (!CanSubmitAdd) return false;
        // The amount and type are read before the await, so edits made during the call cannot
        // change what the status message reports.
        var minutes = ResolvedMinutes;
        var limitType = AddLimitType;
        IsAdding = true;
        ErrorMessage = null;
        try
        {
            await _timeBankService.AddMinutesAsync(_childUserId!, _familyId!, limitType, minutes, "Added by parent");
            StatusMessage = $"Added {QuestFormat.Reward(limitType, minutes)} for {ChildName}.";
            // RefreshAsync swallows its own failures, so a successful add still returns true even
            // if the refresh fails.
            await RefreshAsync();
            return true;
        }
        catch (OfflineRequestQueuedException)
        {
            StatusMessage = "Time bank update queued offline. It will sync when you're back online.";
            return true;
        }
        catch
        {
            ErrorMessage = "Could not add the time. Try again.";
            return false;
        }
        finally
        {
            // Resetting IsAdding also re-raises CanSubmitAdd, which enables the submit action
            // again.
            IsAdding = false;
        }
    }

    public async Task RefreshAsync()
    {
        // On any failure the current balances and paused text stay as they were, with no error
        // shown.
        if (!IsReady) return;
        try
        {
            var balances = await _timeBankService.GetBalancesAsync(_childUserId!, _familyId!);
            var data = balances.Balances;
            ApplyBalances(data.GameTime, data.ScreenTime, data.GameTimeThisWeek, data.ScreenTimeThisWeek);
            PausedText = balances.IsPaused ? TimeBankPauseText.Describe(balances.PausedThroughDate, null) : string.Empty;
        }
        catch
        {
        }
    }

    public async Task LoadHistoryAsync()
    {
        // Rows are cleared before the readiness check, so rows from a previous child never stay on
        // screen.
        HistoryRows.Clear();
        OnPropertyChanged(nameof(HasHistory));
        if (!IsReady) return;
        ErrorMessage = null;
        try
        {
            // The null arguments leave the filters unset, and at most 200 entries are requested.
            var history = await _timeBankService.GetHistoryAsync(
                _childUserId!, _familyId!, null, null, null, null, 200);
            // Sorted locally so the newest entries come first, whatever order the service returns.
            foreach (var item in history.OrderByDescending(x => x.CreatedAt))
            {
                HistoryRows.Add(TimeBankHistoryRowDisplay.FromDto(item));
            }
        }
        catch
        {
            ErrorMessage = "Could not load the history. Try again.";
        }
        finally
        {
            OnPropertyChanged(nameof(HasHistory));
        }
    }

    /// <summary>
    /// When a bound radio reports unchecked while its type is still current, the property is
    /// re-raised so the control shows checked again. One type therefore always stays selected.
    /// </summary>
    private void SelectType(bool selected, string limitType)
    {
        if (selected)
        {
            AddLimitType = limitType;
            return;
        }
        if (AddLimitType == limitType)
        {
            OnPropertyChanged(limitType == GameTime ? nameof(IsGameTimeSelected) : nameof(IsScreenTimeSelected));
        }
    }

    private void ApplyBalances(int game, int screen, int gameWeek, int screenWeek)
    {
        GameTimeBalanceMinutes = game;
        ScreenTimeBalanceMinutes = screen;
        GameTimeThisWeekMinutes = gameWeek;
        ScreenTimeThisWeekMinutes = screenWeek;
    }

    partial void OnSelectedAmountOptionChanged(TimeExtensionAmountOption value)
    {
        // Selecting a preset primes the editable value with that preset, so it becomes the starting
        // point for Custom. Typing a custom amount never changes the selected option.
        if (!IsCustomAmount && value.Minutes >= 1) CustomMinutes = value.Minutes;
    }
}

/// <summary>
/// Options have no value equality. Selection and IsCustomAmount depend on the same instances being
/// reused from Presets and CustomAmountOption.
/// </summary>
public sealed class TimeExtensionAmountOption
{
    public TimeExtensionAmountOption(int minutes, string displayText)
    {
        Minutes = minutes;
        DisplayText = displayText;
    }

    public int Minutes { get; }
    public string DisplayText { get; }

    public static IReadOnlyList<TimeExtensionAmountOption> Presets { get; } = new[]
    {
        new TimeExtensionAmountOption(15, "15 minutes"),
        new TimeExtensionAmountOption(30, "30 minutes"),
        new TimeExtensionAmountOption(45, "45 minutes"),
        new TimeExtensionAmountOption(60, "1 hour"),
        new TimeExtensionAmountOption(90, "1 hour 30 minutes"),
        new TimeExtensionAmountOption(120, "2 hours"),
    };

    /// <summary>
    /// Any control that renders an option as plain text shows its DisplayText label.
    /// </summary>
    public override string ToString() => DisplayText;
}
