/*
 * Runs the child's home dashboard. On navigation it first shows any cached landing-page snapshot.
 * It then loads limits, today's usage, the weekly chart, quests, time-extension requests and the
 * Time Bank balance. Each result is applied only while the load's retention token, account
 * partition key and cancellation token still match. Screen-time totals take the larger of locally
 * tracked and server minutes, and game time falls back to a per-child last-known value. Loaded
 * modules are written back to the landing-page cache, and handlers for tracking services, session
 * events and messenger messages push updates onto the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ApplicationInsights.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.LandingCache;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Helpers;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using AlriTra.Helpers.LiveChart;
using AlriTra.Messages;
using AlriTra.Models;
using AlriTra.Services;
using System.Globalization;

namespace AlriTra.ViewModels;

public partial class ChildOverviewViewModel : ObservableObject, INavigationAware, IDisposable
{
    /// <summary>
    /// Exposes the per-load retention tracker inside the assembly. Each load takes a token from
    /// BeginLoad, and its results are applied only while IsCurrent still accepts that token.
    /// </summary>
    internal NavigationRetentionCoordinator RetentionCoordinator => _retention;

    /// <summary>
    /// ShowWeeklyEmptyState is false while Week is null and is raised by the attribute on _week.
    /// HasAvailableChores counts the filtered visible list, not _allChores, and is raised by hand
    /// because collection changes do not notify it.
    /// </summary>
    public bool ShowWeeklyEmptyState => Week?.IsEmpty ?? false;    public bool HasAvailableChores => AvailableChores.Count > 0;
    /// <summary>
    /// False when no break-timer data exists. It is raised by hand in OnBreakTimerUpdated and when
    /// a snapshot restores the break timer.
    /// </summary>
    public bool HasBreakTimer => BreakTimerData?.IsBreakTimerVisible ?? false;
    public bool IsParentControlVisible => IsParentOrFamilyAdmin;
    /// <summary>
    /// The label follows ShowHistory. The NotifyPropertyChangedFor attribute on _showHistory raises
    /// it whenever the view flips.
    /// </summary>
    public string HistoryToggleButtonText => ShowHistory ? "Hide history" : "Show history";
    /// <summary>
    /// These two flags are computed from the request collections. Every method that rebuilds those
    /// lists raises them by hand.
    /// </summary>
    public bool HasChildPendingRequests => ChildPendingRequests.Count > 0;
    public bool HasChildHistoryRequests => ChildHistoryRequests.Count > 0;
    /// <summary>
    /// An empty or null lock text hides the schedule banner. UpdateHeroValues sets the text to null
    /// when there is no screen-time data.
    /// </summary>
    public bool HasScheduleLock => !string.IsNullOrEmpty(ScheduleLockText);
    /// <summary>
    /// Null only when ApplyTimeBankBalance gets no balance for either limit type, so the pill is
    /// hidden rather than showing zero.
    /// </summary>
    public bool HasTimeBankBalance => !string.IsNullOrEmpty(TimeBankBalanceText);

    /// <summary>"See all quests" under the chores list — navigates to the child's quest board.</summary>
    [RelayCommand]
    private void SeeAllQuests()
    {
        // Opens the quest board with no parameter. TurnInQuest uses the same target but passes a
        // chore id.
        _navigationService.NavigateTo(typeof(ChildQuestBoardViewModel).FullName!, null, false);
    }

    /// <summary>
    /// Opens the child's schedule page without a parameter and adds no history entry.
    /// </summary>
    [RelayCommand]
    private void OpenSchedule()
    {
        _navigationService.NavigateTo(typeof(ChildScheduleViewModel).FullName!, null, false);
    }

    /// <summary>Page size of the visible quest list (four per page).</summary>
    internal const int QuestPageSize = 4;

    /// <summary>Number of quest pages — at least one, so the range text and the
    /// disabled commands work before any quest has loaded.</summary>
    public int QuestPageCount => Math.Max(1, (int)Math.Ceiling(AvailableChores.Count / (double)QuestPageSize));

    /// <summary>
    /// Paging controls appear from five quests upward. Four quests fit on the single page.
    /// </summary>
    public bool HasQuestPaging => AvailableChores.Count > QuestPageSize;

    /// <summary>"1–4 of 9" style range of the quests on the visible page.</summary>
    public string QuestPageRangeText
    {
        get
        {
            // An empty list yields no range text, so the view shows nothing instead of "1–0 of 0".
            if (AvailableChores.Count == 0)
            {
                return string.Empty;
            }

            // Page indexes are zero-based while the text is one-based. With 9 quests, page 1 gives
            // first 5 and last min(9, 8) = 8, so "5–8 of 9". Page 2 gives first 9 and last min(9,
            // 12) = 9, so "9–9 of 9".
            var firstIndex = QuestPageIndex * QuestPageSize + 1;
            var lastIndex = Math.Min(AvailableChores.Count, firstIndex + QuestPageSize - 1);
            return $"{firstIndex}–{lastIndex} of {AvailableChores.Count}";
        }
    }

    /// <summary>
    /// Back is enabled on any page after the first.
    /// </summary>
    private bool CanGoToPreviousQuestPage() => QuestPageIndex > 0;

    /// <summary>
    /// With 9 quests QuestPageCount is 3, so Next is enabled only on pages 0 and 1.
    /// </summary>
    private bool CanGoToNextQuestPage() => QuestPageIndex < QuestPageCount - 1;

    /// <summary>
    /// Changing QuestPageIndex triggers OnQuestPageIndexChanged, which refills QuestPage. The
    /// attributes on _questPageIndex re-check both commands.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanGoToPreviousQuestPage))]
    private void PreviousQuestPage() => QuestPageIndex--;

    [RelayCommand(CanExecute = nameof(CanGoToNextQuestPage))]
    private void NextQuestPage() => QuestPageIndex++;

    /// <summary>
    /// Generated hook from the ObservableProperty on _questPageIndex. It runs after every real
    /// change of the index, including the clamp inside RebuildQuestPage.
    /// </summary>
    partial void OnQuestPageIndexChanged(int value)
    {
        RebuildQuestPage();
    }

    // Same slot-wise rebuild pattern as ReplaceWeeklyBarPoints (never Clear()).
    private void RebuildQuestPage()
    {
        // The chore list can shrink under the current page. With 9 quests on page 2, dropping to 4
        // quests makes QuestPageCount 1, so the index clamps to 0. Writing the clamped index fires
        // OnQuestPageIndexChanged, which rebuilds with the valid index, so this call returns to
        // avoid a second rebuild.
        var clampedPageIndex = Math.Clamp(QuestPageIndex, 0, QuestPageCount - 1);
        if (clampedPageIndex != QuestPageIndex)
        {
            QuestPageIndex = clampedPageIndex;
            return;
        }

        // Takes at most QuestPageSize items from the current offset. The last page can be shorter,
        // for example one item on page 2 of 9.
        var pageItems = AvailableChores.Skip(QuestPageIndex * QuestPageSize).Take(QuestPageSize).ToList();

        // Slots are filled one by one. A slot that already holds the same instance is left alone
        // and raises no event. Otherwise the item is replaced in place, or appended past the
        // current end, so bound item containers are not torn down.
        for (var i = 0; i < pageItems.Count; i++)
        {
            if (i >= QuestPage.Count)
            {
                QuestPage.Add(pageItems[i]);
                continue;
            }
            if (ReferenceEquals(QuestPage[i], pageItems[i]))
            {
                continue;
            }

            QuestPage[i] = pageItems[i];
        }

        // Trims trailing slots when the new page is shorter than the previous one, removing from
        // the end so earlier indexes stay valid.
        while (QuestPage.Count > pageItems.Count)
        {
            QuestPage.RemoveAt(QuestPage.Count - 1);
        }

        // Both values depend on AvailableChores.Count, which is not an observable property. The
        // commands are re-checked too, because the page count can change without the index
        // changing.
        OnPropertyChanged(nameof(HasQuestPaging));
        OnPropertyChanged(nameof(QuestPageRangeText));
        PreviousQuestPageCommand.NotifyCanExecuteChanged();
        NextQuestPageCommand.NotifyCanExecuteChanged();    }
    /// <summary>
    /// Takes the first three letters of the English DayOfWeek name, such as "Mon". Weekly bar
    /// labels are cut to the same length so the two can be compared. It is re-read on every get,
    /// and UpdateWeeklyAverage raises it after chart changes.
    /// </summary>
    public string TodayDayLabel => DateTime.Now.DayOfWeek.ToString()[..3];
    /// <summary>
    /// Radio-style binding: setting true selects ScreenTime, and setting false is ignored, so
    /// unchecking one option never leaves the type empty. The getter compares without regard to
    /// case.
    /// </summary>
    public bool IsScreenTimeTypeSelected
    {
        get => string.Equals(SelectedLimitType, "ScreenTime", StringComparison.OrdinalIgnoreCase);
        set
        {
            if (value)
            {
                SelectedLimitType = "ScreenTime";
            }
        }
    }

    /// <summary>
    /// Same radio-style pairing as IsScreenTimeTypeSelected. Only a true value writes GameTime.
    /// </summary>
    public bool IsGameTimeTypeSelected
    {
        get => string.Equals(SelectedLimitType, "GameTime", StringComparison.OrdinalIgnoreCase);
        set
        {
            if (value)
            {
                SelectedLimitType = "GameTime";
            }
        }
    }

    /// <summary>
    /// Looks up the selected type in a dictionary that ignores case. Unknown is returned until
    /// LoadScopeAvailabilityAsync has stored an entry, or when that method returned early for
    /// missing services or ids.
    /// </summary>
    public TimeExtensionScopeAvailability ScopeAvailability =>
        _scopeAvailabilityByLimitType.TryGetValue(SelectedLimitType, out var availability)
            ? availability
            : TimeExtensionScopeAvailability.Unknown;

    /// <summary>
    /// Scope comparisons are case-sensitive, unlike the limit-type checks. The setter only acts on
    /// true, so the three scope options behave as one radio group.
    /// </summary>
    public bool IsDailyScopeSelected
    {
        get => SelectedScope == "Daily";
        set
        {
            if (value)
            {
                SelectedScope = "Daily";
            }
        }
    }

    public bool IsWeeklyScopeSelected
    {
        get => SelectedScope == "Weekly";
        set
        {
            if (value)
            {
                SelectedScope = "Weekly";
            }
        }
    }

    public bool IsBothScopeSelected
    {
        get => SelectedScope == "Both";
        set
        {
            if (value)
            {
                SelectedScope = "Both";
            }
        }
    }

    /// <summary>
    /// These four flags forward to the current availability object. Their notifications are raised
    /// together in RefreshScopeAvailability because they are not observable fields.
    /// </summary>
    public bool IsDailyScopeAvailable => ScopeAvailability.IsDailyAvailable;

    public bool IsWeeklyScopeAvailable => ScopeAvailability.IsWeeklyAvailable;

    public bool IsBothScopeAvailable => ScopeAvailability.IsBothAvailable;

    public bool HasNoActiveScope => ScopeAvailability.HasNoneAvailable;

    /// <summary>
    /// Checks are made in a fixed order: no scope at all, then no weekly limit, then no daily
    /// limit. For example, a child with only a daily screen limit gets "You don't have a weekly
    /// screen time limit, so only today can be extended." When both scopes exist, null hides the
    /// note.
    /// </summary>
    public string? ScopeNoteMessage
    {
        get
        {
            if (HasNoActiveScope)
            {
                return "There's no active limit for this type, so there's nothing to extend.";
            }

            // Any selected type other than game time is worded as screen time here.
            var typeLabel = IsGameTimeTypeSelected ? "game" : "screen time";
            if (!IsWeeklyScopeAvailable)
            {
                return $"You don't have a weekly {typeLabel} limit, so only today can be extended.";
            }

            if (!IsDailyScopeAvailable)
            {
                return $"You don't have a daily {typeLabel} limit, so only the week can be extended.";
            }

            return null;
        }
    }

    public bool HasScopeNote => ScopeNoteMessage != null;

    /// <summary>
    /// Built from the current form values on each read. For example, 90 minutes of GameTime gives
    /// "You're asking for 1h 30m of gaming time for " followed by the sentence label for the
    /// selected scope.
    /// </summary>
    public string RequestSummaryText
    {
        get
        {
            var typeText = IsGameTimeTypeSelected ? "gaming time" : "screen time";
            var scopeText = TimeExtensionScope.SentenceLabel(SelectedScope);
            return $"You're asking for {FormatMinutesForSummary(RequestedMinutes)} of {typeText} for {scopeText}.";
        }
    }

    /// <summary>
    /// Values under 60 stay in minutes: 45 gives "45 min". Whole hours drop the minutes: 120 gives
    /// "2h". Mixed values split: 135 gives "2h 15m". Zero or negative values also take the minutes
    /// branch.
    /// </summary>
    private static string FormatMinutesForSummary(int minutes)
    {
        if (minutes < 60)
        {
            return $"{minutes} min";
        }

        var hours = minutes / 60;
        var remainingMinutes = minutes % 60;
        return remainingMinutes == 0 ? $"{hours}h" : $"{hours}h {remainingMinutes}m";
    }

    /// <summary>
    /// Only a pending request of the selected type blocks submission. A pending game-time request
    /// still allows a screen-time request.
    /// </summary>
    public bool HasPendingRequestForSelectedType =>
        ChildPendingRequests.Any(r => r.IsPending && string.Equals(r.LimitType, SelectedLimitType, StringComparison.OrdinalIgnoreCase));

    public string? PendingRequestBlockedMessage
    {
        get
        {
            if (!HasPendingRequestForSelectedType)
            {
                return null;
            }

            // Any type other than GameTime is worded as screen time in the blocking message.
            var typeLabel = SelectedLimitType == "GameTime" ? "game time" : "screen time";
            return $"You already have a pending {typeLabel} request. Wait for a response before sending another.";
        }
    }

    /// <summary>
    /// All four conditions must hold: no submit in flight, no pending request of this type, at
    /// least one scope available, and a positive minute count. The property is computed, so each
    /// input's change hook raises it by hand.
    /// </summary>
    public bool CanSubmitTimeRequest => !IsRequestSubmitting
                                        && !HasPendingRequestForSelectedType
                                        && !HasNoActiveScope
                                        && RequestedMinutes >= 1;

    public bool HasRequestError => !string.IsNullOrEmpty(RequestErrorMessage);
    public bool HasRequestSuccess => !string.IsNullOrEmpty(RequestSuccessMessage);

    /// <summary>
    /// With resetSelection true, or when the current scope is not allowed for this type, the scope
    /// moves to the availability's default, or to "Daily" when there is none. Every dependent
    /// computed property is then raised, because a dictionary update alone notifies nothing.
    /// </summary>
    private void RefreshScopeAvailability(bool resetSelection)
    {
        var availability = ScopeAvailability;

        if (resetSelection || !availability.Allows(SelectedScope))
        {
            SelectedScope = availability.DefaultScope() ?? "Daily";
        }

        OnPropertyChanged(nameof(ScopeAvailability));
        OnPropertyChanged(nameof(IsDailyScopeAvailable));
        OnPropertyChanged(nameof(IsWeeklyScopeAvailable));
        OnPropertyChanged(nameof(IsBothScopeAvailable));
        OnPropertyChanged(nameof(HasNoActiveScope));
        OnPropertyChanged(nameof(ScopeNoteMessage));
        OnPropertyChanged(nameof(HasScopeNote));
        OnPropertyChanged(nameof(IsDailyScopeSelected));
        OnPropertyChanged(nameof(IsWeeklyScopeSelected));
        OnPropertyChanged(nameof(IsBothScopeSelected));
        OnPropertyChanged(nameof(RequestSummaryText));
        OnPropertyChanged(nameof(CanSubmitTimeRequest));
    }

    /// <summary>
    /// Reads each limit type's current ceilings so the scope row can grey out an
    /// unavailable option — a Weekly request is only possible when a weekly limit
    /// exists. Each limit is read independently: a failure for one just leaves that
    /// row interactive.
    /// </summary>
    public async Task LoadScopeAvailabilityAsync()
    {
        // The status service is optional. Without it or without both ids the dictionary is left as
        // it is, and ScopeAvailability keeps returning the stored or Unknown value.
        if (_usageLimitStatusService is null || string.IsNullOrWhiteSpace(_childUserId) || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        // Both limit types are fetched one after another. A failure on the first still lets the
        // second be read.
        foreach (var limitType in new[] { OwningDayLimitType.ScreenTime, OwningDayLimitType.GameTime })
        {
            try
            {
                var result = await _usageLimitStatusService.GetFreshAsync(_childUserId, _familyId, limitType);
                // The key is the enum member's name, "ScreenTime" or "GameTime", so it matches the
                // strings stored in SelectedLimitType.
                _scopeAvailabilityByLimitType[limitType.ToString()] = TimeExtensionScopeAvailability.FromUsageCheck(result);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to read {LimitType} ceilings for the request-more-time scope row.", limitType);
                _scopeAvailabilityByLimitType[limitType.ToString()] = TimeExtensionScopeAvailability.Unknown;
            }
        }

        // Keeps the scope the child already picked unless the new ceilings no longer allow it.
        RefreshScopeAvailability(resetSelection: false);
    }

    /// <summary>Clears the request-more-time form back to its default state, e.g. after a successful submit or when re-opening the page.</summary>
    public void ResetRequestMoreTimeForm()
    {
        // The generated setter only fires OnSelectedLimitTypeChanged when the value differs. The
        // explicit RefreshScopeAvailability at the end still resets the scope when the type was
        // already ScreenTime.
        SelectedLimitType = "ScreenTime";
        // First throws if no preset has 30 minutes. RequestedMinutes is also set directly, because
        // when this option was already selected the option hook does not run and a custom amount
        // would otherwise remain.
        SelectedAmountOption = RequestAmountOptions.First(option => option.Minutes == 30);
        RequestedMinutes = 30;
        RequestReason = null;
        RequestErrorMessage = null;
        RequestSuccessMessage = null;
        RefreshScopeAvailability(resetSelection: true);
    }

    /// <summary>
    /// Each limit type can have different ceilings, so switching type replaces the scope with the
    /// new type's default.
    /// </summary>
    partial void OnSelectedLimitTypeChanged(string value)
    {
        RefreshScopeAvailability(resetSelection: true);
        OnPropertyChanged(nameof(CanSubmitTimeRequest));
        OnPropertyChanged(nameof(RequestSummaryText));
    }

    /// <summary>
    /// The inequality check stops a loop with OnRequestedMinutesChanged, which selects the matching
    /// option in return.
    /// </summary>
    partial void OnSelectedAmountOptionChanged(TimeExtensionAmountOption value)
    {
        if (value.Minutes != RequestedMinutes)
        {
            RequestedMinutes = value.Minutes;
        }
    }

    /// <summary>
    /// A typed amount that matches a preset reselects that preset. An amount that matches none
    /// leaves the previous option shown, and the reference check stops the two hooks from setting
    /// each other again.
    /// </summary>
    partial void OnRequestedMinutesChanged(int value)
    {
        OnPropertyChanged(nameof(CanSubmitTimeRequest));
        OnPropertyChanged(nameof(RequestSummaryText));
        var matchingOption = RequestAmountOptions.FirstOrDefault(option => option.Minutes == value);
        if (matchingOption != null && !ReferenceEquals(matchingOption, SelectedAmountOption))
        {
            SelectedAmountOption = matchingOption;
        }
    }

    /// <summary>
    /// A submit in flight turns the button off through CanSubmitTimeRequest, so a second tap cannot
    /// send a duplicate.
    /// </summary>
    partial void OnIsRequestSubmittingChanged(bool value)
    {
        OnPropertyChanged(nameof(CanSubmitTimeRequest));
    }

    /// <summary>
    /// Filtered and sorted view of _allChores, rebuilt by RebuildVisibleChoreList. QuestPage then
    /// pages over it in groups of four.
    /// </summary>
    public ObservableCollection<ChoreRewardItem> AvailableChores { get; } = new();

    /// <summary>
    /// The chart's day points. The constructor hooks CollectionChanged, so every add, replace or
    /// removal recomputes the weekly average.
    /// </summary>
    public ObservableCollection<WeeklyBarPoint> WeeklyBarPoints { get; } = new();

    /// <summary>
    /// Requests still awaiting a parent. Items leave the list when a TimeRequestActionedMessage
    /// names them or when the list is reloaded.
    /// </summary>
    public ObservableCollection<TimeExtensionRequestItem> ChildPendingRequests { get; } = new();

    public ObservableCollection<TimeExtensionRequestItem> ChildHistoryRequests { get; } = new();
    [ObservableProperty]
    private string _greetingTitle = "Hi!";

    [ObservableProperty]
    private string _currentDate = string.Empty;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isRefreshing;
    [ObservableProperty]
    private bool _isAllowanceLoading;

    [ObservableProperty]
    private bool _isWeeklyUsageLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowWeeklyEmptyState))]
    private WeeklySummaryView? _week;

    /// <summary>
    /// The raw weekly summary. It is kept alongside Week so SaveChildOverviewSnapshot can persist
    /// the DTO rather than the view object.
    /// </summary>
    private OverviewWeeklySummaryDTO? _weeklySummary;

    [ObservableProperty]
    private bool _isChoresLoading;

    [ObservableProperty]
    private bool _isRequestsLoading;

    [ObservableProperty]
    private string? _errorMessage;
    [ObservableProperty]
    private TimeUsageData? _screenTimeData;

    [ObservableProperty]
    private TimeUsageData? _gameTimeData;

    [ObservableProperty]
    private BreakTimerData? _breakTimerData;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HistoryToggleButtonText))]
    private bool _showHistory;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsParentControlVisible))]
    private bool _isParentOrFamilyAdmin;

    [ObservableProperty]
    private bool _choreRewardsUnavailable;

    [ObservableProperty]
    private string _screenTimeRemainingText = string.Empty;

    [ObservableProperty]
    private string _gameTimeRemainingText = string.Empty;

    // Hero settled values bound by the XAML (the only writers are
    // UpdateRemainingTimeTexts / UpdateHeroValues).
    [ObservableProperty]
    private string _heroRemainingText = "—";

    [ObservableProperty]
    private string _heroLimitCaption = string.Empty;

    /// <summary>
    /// Rail segments in minutes, copied from ChildOverviewHeroFormatter.RailValues. All are reset
    /// to 0 when there is no screen-time data.
    /// </summary>
    [ObservableProperty]
    private double _railGamingMinutes;

    [ObservableProperty]
    private double _railOtherMinutes;

    [ObservableProperty]
    private double _railLeftMinutes;

    /// <summary>
    /// NaN means no gaming cap marker. It is used when there is no data or when the formatter
    /// returns no fraction.
    /// </summary>
    [ObservableProperty]
    private double _railGamingCapFraction = double.NaN;

    [ObservableProperty]
    private string _gamingLegendText = string.Empty;

    [ObservableProperty]
    private string _otherScreenLegendText = string.Empty;

    [ObservableProperty]
    private string _leftLegendText = string.Empty;

    [ObservableProperty]
    private string _gamingCapText = string.Empty;

    // Set whenever a schedule locks the child; drives the banner; cleared when none.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScheduleLock))]
    private string? _scheduleLockText;

    /// <summary>
    /// Set from ChildOverviewHeroFormatter.ScheduleKindText for the current weekday on each hero
    /// refresh.
    /// </summary>
    [ObservableProperty]
    private string _scheduleKindText = string.Empty;

    /// <summary>
    /// The chart average in hours, which is the average minutes from WeeklyChartScale divided by
    /// 60.
    /// </summary>
    [ObservableProperty]
    private double _weeklyAverageHours;

    [ObservableProperty]
    private string _weeklyAverageText = string.Empty;

    // Cached so the child dashboard can render the Time Bank balance as a pill
    // and persist it with the landing-page snapshot.
    private int? _timeBankScreenMinutes;
    private int? _timeBankGameMinutes;
    // Stored so every pill re-render keeps showing the "paused until" state
    // instead of silently dropping back to the balance text.
    private bool _timeBankPaused;
    /// <summary>
    /// Holds a date only while paused. ApplyTimeBankBalance stores null for it whenever the bank is
    /// not paused.
    /// </summary>
    private DateOnly? _timeBankPausedThroughDate;

    /// <summary>
    /// Opened and closed only by ApplyTimeBankPausedBanner, which follows _timeBankPaused.
    /// </summary>
    [ObservableProperty]
    private bool _isTimeBankPausedBannerOpen;

    [ObservableProperty]
    private string _timeBankPausedBannerTitle = string.Empty;

    [ObservableProperty]
    private string _timeBankPausedBannerMessage = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasTimeBankBalance))]
    private string? _timeBankBalanceText;

    [ObservableProperty]
    private string _timeBankDetailText = string.Empty;

    /// <summary>The quests on the current quest page — a slot-wise view of AvailableChores.</summary>
    public ObservableCollection<ChoreRewardItem> QuestPage { get; } = new();

    /// <summary>
    /// Zero-based page index. OnQuestPageIndexChanged rebuilds the page, and the attributes refresh
    /// the range text and both paging commands.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuestPageRangeText))]
    [NotifyCanExecuteChangedFor(nameof(PreviousQuestPageCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextQuestPageCommand))]
    private int _questPageIndex;

    /// <summary>
    /// The preset list is shared with TimeExtensionAmountOption.Presets. Matching against it uses
    /// instance references in OnRequestedMinutesChanged.
    /// </summary>
    public IReadOnlyList<TimeExtensionAmountOption> RequestAmountOptions { get; } = TimeExtensionAmountOption.Presets;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPendingRequestForSelectedType))]
    [NotifyPropertyChangedFor(nameof(PendingRequestBlockedMessage))]
    [NotifyPropertyChangedFor(nameof(IsScreenTimeTypeSelected))]
    [NotifyPropertyChangedFor(nameof(IsGameTimeTypeSelected))]
    private string _selectedLimitType = "ScreenTime";

    /// <summary>
    /// Starts at the second preset. ResetRequestMoreTimeForm later picks the preset by its minute
    /// value instead.
    /// </summary>
    [ObservableProperty]
    private TimeExtensionAmountOption _selectedAmountOption = TimeExtensionAmountOption.Presets[1];

    /// <summary>
    /// Keyed by limit-type name and ignoring case, so "gametime" and "GameTime" find the same
    /// entry.
    /// </summary>
    private readonly Dictionary<string, TimeExtensionScopeAvailability> _scopeAvailabilityByLimitType =
        new(StringComparer.OrdinalIgnoreCase);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDailyScopeSelected))]
    [NotifyPropertyChangedFor(nameof(IsWeeklyScopeSelected))]
    [NotifyPropertyChangedFor(nameof(IsBothScopeSelected))]
    [NotifyPropertyChangedFor(nameof(RequestSummaryText))]
    private string _selectedScope = "Daily";

    /// <summary>
    /// The amount actually sent. It can differ from every preset when the child enters a custom
    /// number.
    /// </summary>
    [ObservableProperty]
    private int _requestedMinutes = 30;

    /// <summary>
    /// Starts null despite the non-nullable type. The form reset and submit paths also write null
    /// into this and the two message fields.
    /// </summary>
    [ObservableProperty]
    private string _requestReason = null!;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRequestError))]
    private string _requestErrorMessage = null!;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRequestSuccess))]
    private string _requestSuccessMessage = null!;
    [ObservableProperty]
    private bool _isRequestSubmitting;

    private const string ChoreRewardsEnabledKey = "time_bank_rewards_enabled";
    private readonly IScreenTimeTrackingService _screenTimeService;
    private readonly IGameTimeTrackingService _gameTimeService;
    private readonly IBreakTimerTrackingService _breakTimerTrackingService;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly IRequestMoreTimeService _requestMoreTimeService;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly ICurrentUserService _currentUserService;
    private readonly INavigationService _navigationService;
    private readonly ILogger<ChildOverviewViewModel> _logger;
    private readonly IChildTimeBankOfferCoordinator _childTimeBankOfferCoordinator;
    private readonly IUsageLimitStatusService _usageLimitStatusService;
    private readonly ILandingPageCache _landingPageCache;
    private readonly IUserInfoStorageService _userInfoStorageService;
    private readonly IOverviewSnapshotCoordinator _overviewSnapshotCoordinator;
    private readonly ITimeBankService _timeBankService;
    private readonly ILoggerService _telemetryLogger;
    /// <summary>
    /// A fixed en-US culture keeps weekday and month names in FormatDisplayDate the same whatever
    /// the system language is.
    /// </summary>
    private static readonly CultureInfo DisplayCulture = CultureInfo.GetCultureInfo("en-US");
    /// <summary>
    /// Cleared at the start of each navigation and on family change. It is set after the first sync
    /// attempt so later usage reads in the same load skip the sync.
    /// </summary>
    private bool _sessionsSyncedForCurrentLoad;
    /// <summary>
    /// Every chore from the last load, newest first, before any history or cleared-id filtering.
    /// </summary>
    private readonly List<ChoreRewardItem> _allChores = new();
    private readonly HashSet<string> _manuallyArchivedChoreIds = new();
    /// <summary>
    /// Ids hidden from both the active and the history view. They are kept until a cold load clears
    /// the set.
    /// </summary>
    private readonly HashSet<string> _clearedHistoryChoreIds = new();
    private string _childUserId = string.Empty;
    private string _familyId = string.Empty;
    /// <summary>
    /// Captured at construction, so it is non-null only when the constructor ran on a thread with a
    /// dispatcher. Otherwise ResolveDispatcherQueue falls back to the main window's queue.
    /// </summary>
    private readonly DispatcherQueue? _dispatcherQueue;
    private static readonly TimeSpan PendingApprovalRefreshInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// 0 or 1, swapped with Interlocked so that only one pending-approval refresh runs at a time.
    /// </summary>
    private int _pendingApprovalRefreshInProgress;
    /// <summary>
    /// MinValue makes the first throttle check due immediately.
    /// </summary>
    private DateTime _lastPendingApprovalRefreshUtc = DateTime.MinValue;
    private readonly PageRefreshLoop _refreshWhileOpen;
    /// <summary>
    /// The last non-failing game minutes per child id. ResolveTodayGameUsageMinutes uses it when
    /// both server and local report zero or fail. It is cleared on family change.
    /// </summary>
    private readonly Dictionary<string, double> _lastKnownTodayGameUsageMinutesByChild = new(StringComparer.Ordinal);
    /// <summary>
    /// Makes sure time-to-first-content is reported once per navigation, whichever of the cached or
    /// live paths shows content first.
    /// </summary>
    private bool _loggedFirstContentForNavigation;
    private readonly NavigationRetentionCoordinator _retention = new();
    /// <summary>
    /// These four flags decide which modules SaveChildOverviewSnapshot writes. A module that never
    /// loaded is saved as null, not as empty data.
    /// </summary>
    private bool _hasLoadedAllowanceModule;
    private bool _hasLoadedWeeklyUsageModule;
    private bool _hasLoadedChoresModule;
    private bool _hasLoadedRequestsModule;
    /// <summary>
    /// The current navigation load's source. It is swapped by BeginOverviewLoad, cancelled on
    /// navigate-away or session and family events, and disposed on replacement or Dispose.
    /// </summary>
    private CancellationTokenSource? _overviewLoadCancellation;
    /// <summary>
    /// Stored as an int so Volatile can read it from event handlers. It is 1 between OnNavigatedTo
    /// and OnNavigatedFrom.
    /// </summary>
    private int _isPageSelected;
    /// <summary>
    /// True once a snapshot with any module was shown. While false, the next navigation clears all
    /// collections before loading.
    /// </summary>
    private bool _hasRenderedContent;
    /// <summary>
    /// Minutes can be null with IsSuccess true when the server answered without a value. IsSuccess
    /// false means neither the server nor local tracking gave a figure.
    /// </summary>
    private sealed record TryUsageResult(double? Minutes, bool IsSuccess);
    /// <summary>
    /// The last four dependencies are optional. Every use of them is null-checked, and the
    /// coordinator's absence switches loading to the separate per-module calls.
    /// </summary>
    public ChildOverviewViewModel(
        IScreenTimeTrackingService screenTimeService,
        IGameTimeTrackingService gameTimeService,
        IBreakTimerTrackingService breakTimerTrackingService,
        IChoreRewardsService choreRewardsService,
        IFamilyFeaturesService familyFeaturesService,
        IRequestMoreTimeService requestMoreTimeService,
        IUsageServiceV2 usageServiceV2,
        ISessionSyncService sessionSyncService,
        ICurrentUserService currentUserService,
        INavigationService navigationService,
        ILogger<ChildOverviewViewModel> logger,
        ILandingPageCache landingPageCache,
        IUserInfoStorageService userInfoStorageService,
        ILoggerService telemetryLogger,
        IChildTimeBankOfferCoordinator? childTimeBankOfferCoordinator = null,
        IUsageLimitStatusService? usageLimitStatusService = null,
        IOverviewSnapshotCoordinator? overviewSnapshotCoordinator = null,
        ITimeBankService? timeBankService = null)
    {
        _screenTimeService = screenTimeService;
        _gameTimeService = gameTimeService;
        _breakTimerTrackingService = breakTimerTrackingService;
        _choreRewardsService = choreRewardsService;
        _familyFeaturesService = familyFeaturesService;
        _requestMoreTimeService = requestMoreTimeService;
        _usageServiceV2 = usageServiceV2;
        _sessionSyncService = sessionSyncService;
        _currentUserService = currentUserService;
        _navigationService = navigationService;
        _logger = logger;
        _landingPageCache = landingPageCache;
        _userInfoStorageService = userInfoStorageService;
        _overviewSnapshotCoordinator = overviewSnapshotCoordinator;
        _timeBankService = timeBankService;
        // The average follows every chart mutation, including each single-slot replace made by
        // ReplaceWeeklyBarPoints and RefreshTodaysWeeklyUsagePoint.
        WeeklyBarPoints.CollectionChanged += (_, _) => UpdateWeeklyAverage();
        _telemetryLogger = telemetryLogger;
        _childTimeBankOfferCoordinator = childTimeBankOfferCoordinator;
        _usageLimitStatusService = usageLimitStatusService;
        _dispatcherQueue = TryGetDispatcherQueue();
        // Refreshes on the usage reporter's cadence while this overview is the selected page.
        _refreshWhileOpen = new PageRefreshLoop(AppUsageReporter.ReportInterval, RefreshWeeklySummaryAsync);

        // Clear the cached landing-page overview when the session ends so a
        // later child-session reopen does not flash the previous user's chores,
        // requests, or pinned time-bank balance. Stored as a handler so Dispose() can
        // remove it — otherwise the long-lived service keeps this ViewModel
        // alive for the process lifetime.
        _currentUserService.InfoCleared += OnSessionCleared;
        // Dispose removes this subscription, like InfoCleared. OnActiveFamilyChanged reloads or
        // clears depending on the new family role.
        _currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;

        // Update the greeting in place when the user edits their profile name.
        WeakReferenceMessenger.Default.Register<ProfileUpdatedMessage>(this, (recipient, message) =>
        {
            // The handler uses the recipient argument rather than this, so the lambda captures
            // nothing. EnqueueOnUiThread throws InvalidOperationException when no dispatcher
            // accepts the work, which is caught below.
            var vm = (ChildOverviewViewModel)recipient;
            try
            {
                vm.EnqueueOnUiThread(() => vm.ApplyProfileName(message.Value));
            }
            catch (InvalidOperationException ex)
            {
                vm._logger.LogDebug(ex, "ProfileUpdatedMessage dispatch skipped: UI dispatcher unavailable.");
            }
        });

        // Removes the actioned request from the pending list on the UI thread. If the id is not in
        // the list, nothing changes.
        WeakReferenceMessenger.Default.Register<TimeRequestActionedMessage>(this, (recipient, message) =>
        {
            var vm = (ChildOverviewViewModel)recipient;
            try
            {
                vm.EnqueueOnUiThread(() =>
                {
                    var pendingRequest = vm.ChildPendingRequests.FirstOrDefault(r => r.RequestId == message.RequestId);
                    if (pendingRequest == null)
                    {
                        return;
                    }

                    // Remove can still fail if the list changed between lookup and removal, so
                    // flags are raised only after a real removal.
                    if (!vm.ChildPendingRequests.Remove(pendingRequest))
                    {
                        return;
                    }

                    // The request lists are plain collections, so every computed flag that reads
                    // them is raised by hand.
                    vm.OnPropertyChanged(nameof(vm.HasChildPendingRequests));
                    vm.OnPropertyChanged(nameof(vm.HasPendingRequestForSelectedType));
                    vm.OnPropertyChanged(nameof(vm.PendingRequestBlockedMessage));
                    vm.OnPropertyChanged(nameof(vm.CanSubmitTimeRequest));

                    // Approved or modified requests can change the child's limits, so limits and
                    // requests are fetched again. Any other action only drops the item locally.
                    if (message.Action is "Approved" or "Modified")
                    {
                        _ = vm.RefreshPendingApprovalStateAsync();
                    }
                });
            }
            catch (InvalidOperationException ex)
            {
                vm._logger.LogDebug(ex, "TimeRequestActionedMessage dispatch skipped: UI dispatcher unavailable.");
            }
        });

        // The parent pausing/unpausing the Time Bank must refresh the child's balance
        // pill and the paused banner.
        WeakReferenceMessenger.Default.Register<TimeBankPauseChangedMessage>(this, (recipient, _) =>
        {
            var vm = (ChildOverviewViewModel)recipient;
            try
            {
                // The dispatcher delegate returns void, so the balance task is not awaited.
                // LoadTimeBankBalanceAsync catches and logs its own failures.
                vm.EnqueueOnUiThread(() => vm.RefreshTimeBankBalanceAsync());
            }
            catch (InvalidOperationException ex)
            {
                vm._logger.LogDebug(ex, "TimeBankPauseChangedMessage dispatch skipped: UI dispatcher unavailable.");
            }
        });
    }    public async void OnNavigatedTo(object parameter)
    {
        // navigationStarted is UTC and is used only for the time-to-first-content metric.
        var navigationStarted = DateTime.UtcNow;
        _loggedFirstContentForNavigation = false;
        // Marked as selected before any await, so OnActiveFamilyChanged arriving mid-load sees the
        // page as open.
        Volatile.Write(ref _isPageSelected, 1);
        // Detaches and reattaches tracking handlers, so repeated navigations never subscribe
        // twice.
        AttachSelectedPageSubscriptions();
        _refreshWhileOpen.Start();
        // Cancels and disposes the previous navigation's token source. Results of a slower earlier
        // load are then rejected by CanApplyOverviewResult.
        var loadCancellation = BeginOverviewLoad();

        // Prevent re-entrant loads while the page is re-rendering sections,
        // and while the network is slow/offline.
        IsLoading = true;
        IsRefreshing = true;

        // Reset the once-per-visit sync flag: a child gets at most one fresh
        // session sync before their usage totals are shown.
        _sessionsSyncedForCurrentLoad = false;
        // Token and partition key are captured now. Every later apply compares them with the live
        // values, so a family or account switch mid-load discards the stale results.
        var retentionToken = _retention.BeginLoad();
        var retentionPartition = CachePartition.BuildRetentionKey(_userInfoStorageService);

        // Role strings are compared without regard to case. Only FamilyAdmin and Parent show the
        // parent controls.
        var role = CachePartition.GetRole(_userInfoStorageService);
        IsParentOrFamilyAdmin = string.Equals(role, "FamilyAdmin", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(role, "Parent", StringComparison.OrdinalIgnoreCase);
        _familyId = _currentUserService.GetFamilyId() ?? string.Empty;
        _childUserId = _currentUserService.GetFamilyMemberUserId() ?? string.Empty;
        CurrentDate = FormatDisplayDate(DateTime.Now);

        // A cached snapshot with any module is shown at once with spinners off. Each module's
        // loading flag comes from whether the snapshot held that module.
        if (_landingPageCache.TryGetChildOverview() is { } snapshot && snapshot.HasAnyModule)
        {
            IsLoading = false;
            IsRefreshing = false;
            UpdateModuleLoadingFlagsFromSnapshot(snapshot);
            ApplyChildOverviewSnapshot(snapshot);
            LogTimeToFirstContent(navigationStarted, "CachedSnapshot");
        }

        // Runs after the snapshot step so cached content stays visible even when the tracking
        // services are missing.
        if (_gameTimeService == null || _screenTimeService == null)
        {
            _logger.LogWarning("Tracking services are not available in ChildOverviewViewModel.OnNavigatedTo.");
            IsLoading = false;
            IsRefreshing = false;
            return;
        }

        try
        {
            // With nothing rendered, for example on a first visit or after a family change, old
            // collections are emptied so the previous family's data cannot show.
            if (!_hasRenderedContent)
            {
                ClearChildOverviewCollectionsForColdLoad();
            }

            // The coordinator request starts before the limit calls but is awaited after them, so
            // it runs alongside limits and usage.
            Task<OverviewResponseDTO>? overviewTask = null;
            if (_overviewSnapshotCoordinator is not null)
            {
                var scope = OverviewSnapshotKey.Create(
                    CachePartition.GetAccountKey(_userInfoStorageService),
                    CachePartition.GetFamilyId(_userInfoStorageService),
                    role,
                    null);
                overviewTask = _overviewSnapshotCoordinator.RefreshOverviewAsync(scope, loadCancellation);
            }

            // Children get full data (usage counters, limits, and their requests).
            await _screenTimeService.GetLimits();
            await _gameTimeService.GetLimits();
            // Checked after the limit calls, since the family or account can change while they are
            // in flight.
            if (!CanApplyOverviewResult(retentionToken, retentionPartition, loadCancellation))
            {
                return;
            }

            ScreenTimeData = _screenTimeService.Data;
            GameTimeData = _gameTimeService.Data;

            // Sync sessions once per visit, then read today's usage before rendering.
            await RefreshUsageFromPersistedStateAsync();

            // Allowance data counts as loaded only after today's usage has been merged in. The
            // spinners clear here, before the slower weekly, quest and request modules.
            _hasLoadedAllowanceModule = true;
            IsAllowanceLoading = false;
            UpdateRemainingTimeTexts();
            RefreshTimeBankStatus();
            IsLoading = false;
            IsRefreshing = false;
            LogTimeToFirstContent(navigationStarted, "Live");

            // With a coordinator, one response fills the weekly, chore and request modules.
            // Without one, three separate calls run in sequence, each carrying the retention
            // token.
            if (overviewTask is not null)
            {
                // A failing coordinator task throws here and lands in the catch below, which
                // leaves the allowance already shown.
                var response = await overviewTask;
                if (response is not null && CanApplyOverviewResult(retentionToken, retentionPartition, loadCancellation))
                {
                    ApplyChildOverviewResponse(response);
                }
            }
            else
            {
                await LoadWeeklyUsageAsync(retentionToken);
                await LoadAvailableChoresAsync(retentionToken);
                await LoadChildRequestsAsync(retentionToken);
            }

            // Both paths load the Time Bank balance last, with its own token and partition check.
            await LoadTimeBankBalanceAsync(retentionToken, retentionPartition);

            // Module spinners are cleared and the cache is written only if the load is still
            // current, so a superseded load cannot overwrite a newer snapshot.
            if (CanApplyOverviewResult(retentionToken, retentionPartition, loadCancellation))
            {
                IsWeeklyUsageLoading = false;
                IsChoresLoading = false;
                IsRequestsLoading = false;
                SaveChildOverviewSnapshot();
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged only. The finally block still turns both spinners off.
            _logger.LogWarning(ex, "Failed to load child overview dashboard.");
        }
        finally
        {
            IsLoading = false;
            IsRefreshing = false;
        }
    }

    private CancellationToken BeginOverviewLoad()
    {
        // Interlocked.Exchange lets each caller cancel exactly the source it replaced, even if two
        // loads start close together. The earlier source is cancelled before it is disposed.
        var cancellation = new CancellationTokenSource();
        var token = cancellation.Token;
        var previous = Interlocked.Exchange(ref _overviewLoadCancellation, cancellation);
        if (previous != null)
        {
            previous.Cancel();
            previous.Dispose();
        }

        return token;
    }

    /// <summary>
    /// All three checks must pass: not cancelled, token still current, and partition key unchanged.
    /// The key comparison ignores case, and a sign-in to another account mid-load changes the key
    /// and drops the result.
    /// </summary>
    private bool CanApplyOverviewResult(int token, string partitionKey, CancellationToken cancellationToken)
        => !cancellationToken.IsCancellationRequested
           && _retention.IsCurrent(token)
           && string.Equals(partitionKey, CachePartition.BuildRetentionKey(_userInfoStorageService), StringComparison.OrdinalIgnoreCase);

    private void ApplyChildOverviewResponse(OverviewResponseDTO response)
    {
        // The response is ignored unless it is a child response for the active family. When a user
        // id is known, both the current user and any selected child must match that id.
        var userId = _currentUserService.GetUserId();
        if (response.Child is null
            || !string.Equals(response.Role, "Child", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(response.ActiveFamily.FamilyId, _familyId, StringComparison.OrdinalIgnoreCase)
            || (!string.IsNullOrWhiteSpace(userId)
                && (!string.Equals(response.CurrentUser.UserId, userId, StringComparison.OrdinalIgnoreCase)
                    || (!string.IsNullOrWhiteSpace(response.SelectedChildUserId)
                        && !string.Equals(response.SelectedChildUserId, userId, StringComparison.OrdinalIgnoreCase)))))
        {
            _logger.LogWarning(
                "Ignoring child overview response for role {Role} and family {FamilyId}.",
                response.Role,
                response.ActiveFamily.FamilyId);
            return;
        }

        var child = response.Child;
        // Screen minutes take the larger of local tracking and the server value, with negatives
        // clamped to 0. Game minutes go through ResolveTodayGameUsageMinutes, which also updates
        // the last-known cache.
        if (child.TodayUsage.IsAvailable && child.TodayUsage.Data is not null)
        {
            var localScreenMinutes = Math.Max(0, ScreenTimeData?.TimeUsed.TotalMinutes ?? 0);
            var localGameMinutes = Math.Max(0, GameTimeData?.TimeUsed.TotalMinutes ?? 0);
            var screenMinutes = Math.Max(localScreenMinutes, Math.Max(0, child.TodayUsage.Data.ScreenTimeMinutes));
            var gameMinutes = ResolveTodayGameUsageMinutes(
                _childUserId,
                localGameMinutes,
                new TryUsageResult(Math.Max(0, child.TodayUsage.Data.GameTimeMinutes), IsSuccess: true));
            // Writes the merged usage into the data object, then asks the service to recompute its
            // progress value and text from it.
            if (ScreenTimeData is not null)
            {
                ScreenTimeData.TimeUsed = TimeSpan.FromMinutes(screenMinutes);
                _screenTimeService.UpdateTimeProgress(ScreenTimeData.TimeUsed);
                _screenTimeService.UpdateTimeProgressText(ScreenTimeData.TimeUsed);
            }
            if (GameTimeData is not null)
            {
                GameTimeData.TimeUsed = TimeSpan.FromMinutes(gameMinutes);
                _gameTimeService.UpdateTimeProgress(GameTimeData.TimeUsed);
                _gameTimeService.UpdateTimeProgressText(GameTimeData.TimeUsed);
            }
        }

        var weeklyModule = child.WeeklySummary;
        // Only an available summary with data replaces the current one. Otherwise Week keeps its
        // earlier value.
        if (weeklyModule is { IsAvailable: true } && weeklyModule.Data is { } weeklySummary)
        {
            ApplyWeeklySummary(weeklySummary);
        }

        // Map this snapshot's weekly usage into the chart points.
        if (child.WeeklyUsage.IsAvailable)
        {
            // Each day's effective game and screen minutes are passed to MapUsageToWeekDays, which
            // returns day labels and the two series zipped below. Missing data maps as an empty
            // list.
            var (labels, screen, game) = MapUsage.MapUsageToWeekDays((child.WeeklyUsage.Data?.Days ?? new List<OverviewDailyUsageDTO>())
                .Select(day => new UsageDTO(
                    UsageEffectiveTime.GetEffectiveGameMinutes(day),
                    UsageEffectiveTime.GetEffectiveScreenMinutes(day),
                    day.Date)).ToList());
            // Labels are cut to three characters so they match the day name
            // RefreshTodaysWeeklyUsagePoint looks for.
            var weeklyPoints = labels
                .Zip(screen, game)
                .Select(tuple => new WeeklyBarPoint(
                    tuple.Item1.Length >= 3 ? tuple.Item1[..3] : tuple.Item1,
                    tuple.Item2,
                    tuple.Item3))
                .ToList();
            ReplaceWeeklyBarPoints(weeklyPoints);
            // Raises today's bar to at least the live counters, since the server's weekly data can
            // trail local tracking.
            RefreshTodaysWeeklyUsagePoint();
            _hasLoadedWeeklyUsageModule = true;
            IsWeeklyUsageLoading = false;
        }

        // A disabled module clears the list and shows the unavailable state. A module that is
        // neither available nor disabled leaves the current chores in place.
        if (child.Chores.IsAvailable || child.Chores.IsDisabled)
        {
            ChoreRewardsUnavailable = child.Chores.IsDisabled;
            _allChores.Clear();
            if (child.Chores.IsAvailable)
            {
                // Newest first by creation time. Every item is labelled "You" because these are
                // the child's own quests.
                foreach (var chore in (child.Chores.Data ?? new()).OrderByDescending(item => item.CreatedAtUtc))
                {
                    _allChores.Add(new ChoreRewardItem
                    {
                        Id = chore.ChoreId,
                        ChildUserId = chore.ChildUserId,
                        ChildName = "You",
                        Title = chore.Title,
                        RewardLimitType = chore.RewardLimitType,
                        RewardMinutes = chore.RewardMinutes,
                        Status = chore.Status,
                        CreatedAt = chore.CreatedAtUtc,
                        CompletedAt = chore.CompletedAtUtc
                    });
                }
            }

            RebuildVisibleChoreList();
            _hasLoadedChoresModule = true;
            IsChoresLoading = false;
        }

        // As with chores, only an available or disabled module replaces the request lists. A
        // disabled module ends with both lists empty.
        if (child.TimeExtensionRequests.IsAvailable || child.TimeExtensionRequests.IsDisabled)
        {
            ChildPendingRequests.Clear();
            ChildHistoryRequests.Clear();
            if (child.TimeExtensionRequests.IsAvailable)
            {
                foreach (var request in child.TimeExtensionRequests.Data ?? new())
                {
                    var item = new TimeExtensionRequestItem
                    {
                        RequestId = request.RequestId,
                        ChildUserId = request.ChildUserId,
                        LimitType = request.LimitType,
                        RequestedMinutes = request.RequestedMinutes,
                        ApprovedMinutes = request.ApprovedMinutes,
                        Reason = request.Reason,
                        Status = request.Status,
                        CreatedAt = request.CreatedAtUtc,
                        RespondedAt = request.RespondedAtUtc
                    };
                    if (item.IsPending) ChildPendingRequests.Add(item);
                    else ChildHistoryRequests.Add(item);
                }
            }

            // The history list is rebuilt in most-recent-response order after the split, by
            // clearing it and re-adding the sorted items.
            var sortedHistoryRequests = ChildHistoryRequests
                .OrderByDescending(request => request.RespondedAt)
                .ToList();
            ChildHistoryRequests.Clear();
            foreach (var request in sortedHistoryRequests)
            {
                ChildHistoryRequests.Add(request);
            }

            OnPropertyChanged(nameof(HasChildPendingRequests));
            OnPropertyChanged(nameof(HasChildHistoryRequests));
            OnPropertyChanged(nameof(HasPendingRequestForSelectedType));
            OnPropertyChanged(nameof(PendingRequestBlockedMessage));
            OnPropertyChanged(nameof(CanSubmitTimeRequest));
            _hasLoadedRequestsModule = true;
            IsRequestsLoading = false;
        }
    }

    public void OnNavigatedFrom()
    {
        // The load is cancelled but its source is not disposed here. BeginOverviewLoad or Dispose
        // does that later.
        Volatile.Write(ref _isPageSelected, 0);
        _overviewLoadCancellation?.Cancel();
        DetachSelectedPageSubscriptions();
        _refreshWhileOpen.Stop();
    }

    /// <summary>
    /// Passes the window's visibility to the refresh loop, which uses it alongside Start and Stop.
    /// </summary>
    public void SetWindowVisible(bool isVisible) => _refreshWhileOpen.SetWindowVisible(isVisible);

    private void AttachSelectedPageSubscriptions()
    {
        // Removing a handler that was never added does nothing, so detaching first is always
        // harmless and prevents double subscription.
        DetachSelectedPageSubscriptions();
        _screenTimeService.TimeUpdated += OnTimeUpdated;
        _gameTimeService.TimeUpdated += OnTimeUpdated;
        _breakTimerTrackingService.DataUpdated += OnBreakTimerUpdated;
        if (_childTimeBankOfferCoordinator is not null)
        {
            _childTimeBankOfferCoordinator.TimeBankContinuationChanged += OnTimeBankContinuationChanged;
        }

    }

    private void DetachSelectedPageSubscriptions()
    {
        _screenTimeService.TimeUpdated -= OnTimeUpdated;
        _gameTimeService.TimeUpdated -= OnTimeUpdated;
        _breakTimerTrackingService.DataUpdated -= OnBreakTimerUpdated;
        if (_childTimeBankOfferCoordinator is not null)
        {
            _childTimeBankOfferCoordinator.TimeBankContinuationChanged -= OnTimeBankContinuationChanged;
        }
    }

    /// <summary>
    /// Copies the services' data again, then refreshes the hero texts, Time Bank status and today's
    /// bar. While requests are pending it may also schedule the throttled approval check.
    /// </summary>
    private void OnTimeUpdated()
    {
        ScreenTimeData = _screenTimeService.Data;
        GameTimeData = _gameTimeService.Data;
        UpdateRemainingTimeTexts();
        RefreshTimeBankStatus();
        RefreshTodaysWeeklyUsagePoint();
        QueuePendingApprovalRefreshIfDue();
    }

    private async Task RefreshWeeklySummaryAsync(CancellationToken cancellationToken)
    {
        // Without a coordinator the periodic refresh does nothing, because the per-module calls
        // have no weekly-summary source.
        if (_overviewSnapshotCoordinator is null)
        {
            return;
        }

        try
        {
            var scope = OverviewSnapshotKey.Create(
                CachePartition.GetAccountKey(_userInfoStorageService),
                CachePartition.GetFamilyId(_userInfoStorageService),
                CachePartition.GetRole(_userInfoStorageService),
                null);
            var response = await _overviewSnapshotCoordinator.RefreshOverviewAsync(scope, cancellationToken);
            var weeklyModule = response.Child?.WeeklySummary;
            // A response without an available weekly summary leaves the current one in place.
            if (weeklyModule is not { IsAvailable: true } || weeklyModule.Data is not { } summary)
            {
                return;
            }

            EnqueueOnUiThread(() =>
            {
                // Checked again on the UI thread, since navigation may have stopped the loop
                // between the fetch and the dispatch.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ApplyWeeklySummary(summary);
                SaveChildOverviewSnapshot();
            });
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Cancellation is passed on to the caller. Other failures, including a missing
            // dispatcher, are only logged at debug level.
            _logger.LogDebug(ex, "Weekly summary refresh failed in child overview.");
        }
    }

    private void OnBreakTimerUpdated()
    {
        BreakTimerData = _breakTimerTrackingService.Data;
        // Raised explicitly because the generated setter stays silent when the service hands back
        // an equal object, yet bindings must still re-read it.
        OnPropertyChanged(nameof(BreakTimerData));
        OnPropertyChanged(nameof(HasBreakTimer));
    }

    private void OnTimeBankContinuationChanged()
    {
        try
        {
            // The coordinator may raise this off the UI thread. The status strings are rebuilt on
            // the dispatcher, and a missing dispatcher only causes a debug log.
            EnqueueOnUiThread(RefreshTimeBankStatus);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogDebug(ex, "Time Bank continuation update skipped: UI dispatcher unavailable.");
        }
    }

    private void RefreshTimeBankStatus()
    {
        RefreshTimeBankStatusFor(ScreenTimeData, "ScreenTime");
        RefreshTimeBankStatusFor(GameTimeData, "GameTime");
        // The status fields are changed on the existing data objects, so both properties are
        // raised to make bindings read them again.
        OnPropertyChanged(nameof(ScreenTimeData));
        OnPropertyChanged(nameof(GameTimeData));
    }

    private void RefreshTimeBankStatusFor(TimeUsageData? data, string limitType)
    {
        if (data == null || _childTimeBankOfferCoordinator == null)
        {
            return;
        }

        // Outside a continuation the flag and text are cleared, so an earlier "Using Time Bank"
        // does not remain.
        if (!_childTimeBankOfferCoordinator.IsTimeBankContinuationActive(limitType))
        {
            data.IsUsingTimeBank = false;
            data.TimeBankStatusText = "";
            return;
        }

        // Minutes past the limit are rounded up. For example, 2h 5m 30s used against a 2h limit is
        // 5.5 minutes over, shown as "Using Time Bank (6 min used)". Usage at or under the limit
        // shows just "Using Time Bank".
        var overCap = data.TimeUsed - data.TimeLimit;
        var minutesUsed = Math.Max(0, (int)Math.Ceiling(overCap.TotalMinutes));
        data.IsUsingTimeBank = true;
        data.TimeBankStatusText = minutesUsed > 0
            ? $"Using Time Bank ({minutesUsed} min used)"
            : "Using Time Bank";
    }


    private async Task LoadAvailableChoresAsync(int? token = null)
    {
        // Without both ids there is nothing to query, and the chore module stays unloaded.
        if (string.IsNullOrWhiteSpace(_familyId) || string.IsNullOrWhiteSpace(_childUserId))
        {
            return;
        }

        try
        {
            if (!await _familyFeaturesService.GetChoreRewardsEnabledAsync(_familyId))
            {
                // With the feature off, the module counts as loaded and unavailable. It is cached
                // that way so the next launch shows the unavailable state straight away.
                ChoreRewardsUnavailable = true;
                _hasLoadedChoresModule = true;
                SaveChildOverviewSnapshot();
                return;
            }
        }
        catch (RequestException ex) when (
            string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase)
            || ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ChoreRewardsUnavailable = true;
            _hasLoadedChoresModule = true;
            SaveChildOverviewSnapshot();
            return;
        }
        catch
        {
        }

        // Any other failure of the feature check falls through to fetching chores. A failing chore
        // fetch is logged and leaves the earlier list in place.
        try
        {
            var chores = await _choreRewardsService.GetChoresAsync(_childUserId, _familyId, null);
            // Calls made without a token, such as refreshes, always apply their result. Calls made
            // with a token drop it once that load is no longer current.
            if (token.HasValue && !_retention.IsCurrent(token.Value))
            {
                return;
            }
            _allChores.Clear();
            foreach (var chore in chores.OrderByDescending(c => c.CreatedAt))
            {
                _allChores.Add(ChoreRewardItem.FromDTO(chore, "You"));
            }

            RebuildVisibleChoreList();
            _hasLoadedChoresModule = true;
            SaveChildOverviewSnapshot();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed loading available chores for child overview.");
        }
    }

    private async Task LoadWeeklyUsageAsync(int? token = null)
    {
        try
        {
            // No id check is made here. The usage service receives whatever id is set, and
            // failures are logged below.
            var weeklyUsage = await _usageServiceV2.GetLast7DaysStatisticsAsync(_childUserId);
            // Each day's date is formatted as yyyy-MM-dd before mapping, and the game figure is
            // passed before the screen figure as in ApplyChildOverviewResponse.
            var (labels, screen, game) = MapUsage.MapUsageToWeekDays((weeklyUsage ?? new List<DailySummaryDTO>())
                .Select(ds => new UsageDTO(GetEffectiveWeeklyGameMinutes(ds), GetEffectiveWeeklyScreenMinutes(ds), ds.Date.ToString("yyyy-MM-dd"))).ToList());

            if (token.HasValue && !_retention.IsCurrent(token.Value))
            {
                return;
            }

            var weeklyPoints = labels
                .Zip(screen, game)
                .Select(tuple => new WeeklyBarPoint(
                    tuple.Item1.Length >= 3 ? tuple.Item1[..3] : tuple.Item1,
                    tuple.Item2,
                    tuple.Item3))
                .ToList();

            ReplaceWeeklyBarPoints(weeklyPoints);
            RefreshTodaysWeeklyUsagePoint();
            _hasLoadedWeeklyUsageModule = true;
            IsWeeklyUsageLoading = false;
            SaveChildOverviewSnapshot();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed loading weekly usage for child overview.");
        }
    }

    private async Task LoadTimeBankBalanceAsync(int token, string partitionKey)
    {
        // The Time Bank service is optional. Without it or without both ids the pill keeps its
        // current text.
        if (_timeBankService is null || string.IsNullOrWhiteSpace(_childUserId) || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        try
        {
            var response = await _timeBankService.GetBalancesAsync(_childUserId, _familyId);
            // Checks the token and account partition but not a cancellation token. The
            // message-driven refresh passes the current token so it is accepted.
            if (!_retention.IsCurrent(token)
                || !string.Equals(partitionKey, CachePartition.BuildRetentionKey(_userInfoStorageService), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            ApplyTimeBankBalance(response.Balances.ScreenTime, response.Balances.GameTime, response.IsPaused, response.PausedThroughDate);
            // The cache is written only once other content has rendered, so a balance on its own
            // never creates a snapshot.
            if (_hasRenderedContent)
            {
                SaveChildOverviewSnapshot();
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Time Bank balance unavailable for the child overview.");
        }
    }

    private void ApplyTimeBankBalance(
        int? screenMinutes,
        int? gameMinutes,
        bool paused = false,
        DateOnly? pausedThroughDate = null)
    {
        _timeBankScreenMinutes = screenMinutes;
        _timeBankGameMinutes = gameMinutes;
        _timeBankPaused = paused;
        // A pause date is meaningful only while paused, so it is dropped otherwise and the
        // snapshot does not carry it.
        _timeBankPausedThroughDate = paused ? pausedThroughDate : null;
        // The banner is updated before the null-balance return, so a paused bank still shows its
        // banner even without any balance figures.
        ApplyTimeBankPausedBanner();
        if (screenMinutes is null && gameMinutes is null)
        {
            TimeBankBalanceText = null;
            TimeBankDetailText = string.Empty;
            return;
        }

        // Missing or negative balances count as 0. For example, screen 30 and game 15 give a total
        // of 45 minutes and the detail line names both parts.
        var screen = Math.Max(0, screenMinutes ?? 0);
        var game = Math.Max(0, gameMinutes ?? 0);
        var total = screen + game;

        // While paused the pill shows the pause text, not the balance. The saved total moves into
        // the detail line.
        if (paused)
        {
            TimeBankBalanceText = TimeBankPauseText.Describe(pausedThroughDate);
            TimeBankDetailText = total > 0
                ? $"{ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(total))} saved · you can still earn minutes"
                : "You can still earn minutes";
            return;
        }

        TimeBankBalanceText = total > 0
            ? $"Time Bank · {ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(total))} saved"
            : "Time Bank · nothing saved yet";
        // Both balances positive gives a split line. One positive balance gives the spending hint.
        // A total of 0 gives the empty hint.
        TimeBankDetailText = screen > 0 && game > 0
            ? $"{ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(screen))} screen time · {ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(game))} gaming"
            : total > 0
                ? "Spend it on a day you need more"
                : "Saved time shows up here";
    }

    private void ApplyTimeBankPausedBanner()
    {
        if (!_timeBankPaused)
        {
            IsTimeBankPausedBannerOpen = false;
            return;
        }

        // The same lookup is used for the title, the message and the culture resolution, so all
        // three come from one resource source.
        Func<string, string?> lookup = TimeBankPauseText.ResourceLookup;
        TimeBankPausedBannerTitle = TimeBankPauseText.ChildBannerTitle(
            _timeBankPausedThroughDate,
            lookup,
            TimeBankPauseText.ResolvedCulture(lookup));
        TimeBankPausedBannerMessage = TimeBankPauseText.ChildBannerMessage(lookup);
        IsTimeBankPausedBannerOpen = true;
    }

    private Task RefreshTimeBankBalanceAsync()
    {
        // Uses the current token and partition key, so the result is accepted unless a new load
        // starts while it is in flight.
        return LoadTimeBankBalanceAsync(_retention.CurrentToken, CachePartition.BuildRetentionKey(_userInfoStorageService));
    }

    private void UpdateWeeklyAverage()
    {
        // The average comes from WeeklyChartScale in minutes and is converted to hours for the
        // chart. TodayDayLabel is raised with it so the highlighted day stays correct across
        // midnight.
        var average = WeeklyChartScale.AverageMinutes(WeeklyBarPoints);
        WeeklyAverageHours = average / 60d;
        WeeklyAverageText = WeeklyChartScale.AverageText(average);
        OnPropertyChanged(nameof(TodayDayLabel));
    }

    private void ReplaceWeeklyBarPoints(IReadOnlyList<WeeklyBarPoint> points)
    {
        // Slot-wise update like RebuildQuestPage, but with value equality. Equal points are left
        // alone, while changed ones raise a Replace event and recompute the average.
        for (var i = 0; i < points.Count; i++)
        {
            if (i >= WeeklyBarPoints.Count)
            {
                WeeklyBarPoints.Add(points[i]);
                continue;
            }

            if (!WeeklyBarPoints[i].Equals(points[i]))
            {
                WeeklyBarPoints[i] = points[i];
            }
        }

        // A shorter incoming list trims trailing slots. An empty list empties the chart.
        while (WeeklyBarPoints.Count > points.Count)
        {
            WeeklyBarPoints.RemoveAt(WeeklyBarPoints.Count - 1);
        }
    }

    private async Task RefreshUsageFromPersistedStateAsync()
    {
        // Without a child id there is nothing to read, and the counters stay as the limit calls
        // left them.
        if (string.IsNullOrWhiteSpace(_childUserId))
        {
            return;
        }

        // The sync runs first so the server totals read below include the latest sessions. It runs
        // at most once per load.
        await SyncSessionsBeforeUsageReadAsync();

        // Local minutes are taken after the sync, with negative values clamped to 0.
        var localScreenMinutes = Math.Max(0, ScreenTimeData?.TimeUsed.TotalMinutes ?? 0);
        var localGameMinutes = Math.Max(0, GameTimeData?.TimeUsed.TotalMinutes ?? 0);
        var todayScreenUsage = await GetTodayUsageResultAsync(_childUserId, "ScreenTime", _familyId);
        var todayGameUsage = await GetTodayUsageResultAsync(_childUserId, "GameTime", _familyId);

        var screenMinutes = localScreenMinutes;

        // A failed read, or one without minutes, keeps the local figure. A successful read takes
        // the larger value: local 42 and server 40 gives 42, so the counter never drops below what
        // this device tracked.
        if (todayScreenUsage.IsSuccess)
        {
            if (todayScreenUsage.Minutes.HasValue)
            {
                screenMinutes = Math.Max(localScreenMinutes, todayScreenUsage.Minutes.Value);
            }
        }

        // Game time uses the cached fallback rules rather than a plain maximum.
        var gameMinutes = ResolveTodayGameUsageMinutes(_childUserId, localGameMinutes, todayGameUsage);

        // Writes the merged minutes into the data object and has each service recompute its
        // progress from them.
        if (ScreenTimeData is not null)
        {
            ScreenTimeData.TimeUsed = TimeSpan.FromMinutes(screenMinutes);
            _screenTimeService.UpdateTimeProgress(ScreenTimeData.TimeUsed);
            _screenTimeService.UpdateTimeProgressText(ScreenTimeData.TimeUsed);
        }

        if (GameTimeData is not null)
        {
            GameTimeData.TimeUsed = TimeSpan.FromMinutes(gameMinutes);
            _gameTimeService.UpdateTimeProgress(GameTimeData.TimeUsed);
            _gameTimeService.UpdateTimeProgressText(GameTimeData.TimeUsed);

        }
    }

    private void RefreshTodaysWeeklyUsagePoint()
    {
        // An empty chart means weekly data has not loaded, so there is no bar to raise.
        if (WeeklyBarPoints.Count == 0)
        {
            return;
        }

        // Today's bar is found by its three-letter label. A chart without today's day is left
        // unchanged.
        var todayDayLabel = DateTime.Now.DayOfWeek.ToString()[..3];
        var todayIndex = -1;
        for (var i = 0; i < WeeklyBarPoints.Count; i++)
        {
            if (string.Equals(WeeklyBarPoints[i].DayLabel, todayDayLabel, StringComparison.OrdinalIgnoreCase))
            {
                todayIndex = i;
                break;
            }
        }

        if (todayIndex < 0)
        {
            return;
        }

        var current = WeeklyBarPoints[todayIndex];
        // Live usage becomes chart hours: 95 minutes is 1.58 hours after rounding to two places.
        // Each bar takes the larger of its current and live value, so it never goes down.
        var minimumScreenTimeHours = ConvertUsageToChartHours(ScreenTimeData?.TimeUsed ?? TimeSpan.Zero);
        var minimumGameTimeHours = ConvertUsageToChartHours(GameTimeData?.TimeUsed ?? TimeSpan.Zero);
        var screenTimeHours = Math.Max(current.ScreenTimeHours, minimumScreenTimeHours);
        var gameTimeHours = Math.Max(current.GameTimeHours, minimumGameTimeHours);
        // A change under 0.001 hours is ignored. This avoids a replace event and an average
        // recompute for rounding noise.
        if (Math.Abs(current.ScreenTimeHours - screenTimeHours) < 0.001
            && Math.Abs(current.GameTimeHours - gameTimeHours) < 0.001)
        {
            return;
        }

        WeeklyBarPoints[todayIndex] = current with
        {
            ScreenTimeHours = screenTimeHours,
            GameTimeHours = gameTimeHours
        };
    }

    private static double ConvertUsageToChartHours(TimeSpan usage)
    {
        // Zero or negative usage maps to 0 hours.
        if (usage <= TimeSpan.Zero)
        {
            return 0;
        }

        return Math.Round(usage.TotalMinutes / 60d, 2);
    }

    private static double GetEffectiveWeeklyScreenMinutes(DailySummaryDTO summary)
        => UsageEffectiveTime.GetEffectiveScreenMinutes(summary);

    private static double GetEffectiveWeeklyGameMinutes(DailySummaryDTO summary)
        => UsageEffectiveTime.GetEffectiveGameMinutes(summary);

    private async Task<TryUsageResult> GetTodayUsageResultAsync(string childUserId, string limitType, string? familyId = null)
    {
        try
        {
            // A successful server read is reported as success, even when its minute count is 0.
            var todayUsage = await _usageServiceV2.GetTodayUsageAsync(
                childUserId,
                limitType,
                familyId);
            var minutes = todayUsage.TotalMinutes;
            _logger.LogInformation("Loaded child overview today usage for {LimitType}: {Minutes} minutes.", limitType, minutes);
            return new TryUsageResult(minutes, IsSuccess: true);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Today usage unavailable for {LimitType}. Falling back to local usage tracking.", limitType);
        }

        // On a server failure the service's tracked usage is used instead. IsSuccess reports
        // whether any local value existed, and an unknown limit type gives null with no success.
        var localUsage = limitType switch
        {
            "ScreenTime" => _screenTimeService.Data?.TimeUsed,
            "GameTime" => _gameTimeService.Data?.TimeUsed,
            _ => null
        };

        var minutesFromLocal = localUsage?.TotalMinutes;
        _logger.LogInformation("Resolved child overview fallback usage for {LimitType}: {Minutes} minutes.", limitType, minutesFromLocal);
        return new TryUsageResult(minutesFromLocal, IsSuccess: localUsage is not null);
    }

    private double ResolveTodayGameUsageMinutes(string childUserId, double localGameMinutes, TryUsageResult todayGameUsage)
    {
        // With a positive server value the larger of server and local minutes is returned, and the
        // server value is cached. For example, server 25 and local 30 returns 30 and caches 25.
        if (todayGameUsage.IsSuccess)
        {
            var resolvedMinutes = todayGameUsage.Minutes ?? 0;
            if (resolvedMinutes > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = resolvedMinutes;
                return Math.Max(localGameMinutes, resolvedMinutes);
            }

            // With the server at 0 but local usage present, local minutes are returned and cached.
            if (localGameMinutes > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = localGameMinutes;
                return localGameMinutes;
            }

            // With both at 0, a positive cached value wins. For example, a cached 18 is returned
            // instead of dropping to 0.
            if (_lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var lastKnownMinutes)
                && lastKnownMinutes > 0)
            {
                return lastKnownMinutes;
            }

            // Nothing has been used so far and no earlier value exists, so 0 is cached.
            _lastKnownTodayGameUsageMinutesByChild[childUserId] = 0;
            return 0;
        }

        // On a failed read, positive local minutes are used and cached. Otherwise any cached
        // value, even 0, is returned, and a 0 local value comes last.
        if (localGameMinutes > 0)
        {
            _lastKnownTodayGameUsageMinutesByChild[childUserId] = localGameMinutes;
            return localGameMinutes;
        }

        if (_lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var persistedMinutes))
        {
            return persistedMinutes;
        }

        return localGameMinutes;
    }

    private void QueuePendingApprovalRefreshIfDue()
    {
        // Runs only while requests are pending and both ids are known.
        if (!HasChildPendingRequests
            || string.IsNullOrWhiteSpace(_childUserId)
            || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        var now = DateTime.UtcNow;
        // Limits the check to once per minute.
        if ((now - _lastPendingApprovalRefreshUtc) < PendingApprovalRefreshInterval)
        {
            return;
        }

        // The flag is claimed atomically. A call while a refresh is still running returns without
        // moving the timestamp.
        if (Interlocked.Exchange(ref _pendingApprovalRefreshInProgress, 1) != 0)
        {
            return;
        }

        // The timestamp is set only after the flag is claimed. RefreshPendingApprovalStateAsync
        // releases the flag in its finally block.
        _lastPendingApprovalRefreshUtc = now;
        _ = RefreshPendingApprovalStateAsync();
    }

    private async Task RefreshPendingApprovalStateAsync()
    {
        try
        {
            // The three calls run concurrently. The request reload has no token, so its result is
            // applied regardless of retention, and any failure is logged at debug level.
            await Task.WhenAll(
                _screenTimeService.GetLimits(),
                _gameTimeService.GetLimits(),
                LoadChildRequestsAsync());
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Pending approval refresh failed in child overview.");
        }
        finally
        {
            Interlocked.Exchange(ref _pendingApprovalRefreshInProgress, 0);
        }
    }

    private async Task SyncSessionsBeforeUsageReadAsync()
    {
        // Later usage reads in the same load reuse the first sync.
        if (_sessionsSyncedForCurrentLoad)
        {
            return;
        }

        try
        {
            await _sessionSyncService.SyncSessions();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Session sync failed before loading child overview usage.");
        }
        finally
        {
            // Set in finally so a failed sync is not retried within the same load.
            _sessionsSyncedForCurrentLoad = true;
        }
    }

    private static string FormatDisplayDate(DateTime date)
    {
        var day = date.Day;
        // The ones digit picks the suffix, while 11, 12 and 13 keep "th". Day 1 gives "st", 22
        // "nd", 23 "rd", 12 "th", and 30 "th". The result reads weekday, month, day with suffix,
        // then a full stop.
        var suffix = (day % 10) switch
        {
            1 when day != 11 => "st",
            2 when day != 12 => "nd",
            3 when day != 13 => "rd",
            _ => "th"
        };

        return $"{date.ToString("dddd MMMM", DisplayCulture)} {day}{suffix}.";
    }
    [RelayCommand]
    private void TurnInQuest(ChoreRewardItem? chore)
    {
        // A null parameter does nothing. Otherwise the quest board opens with the chore id.
        if (chore != null)
        {
            _navigationService.NavigateTo(typeof(ChildQuestBoardViewModel).FullName!, chore.Id, false);
        }
    }

    [RelayCommand]
    private void ToggleHistoryView()
    {
        ShowHistory = !ShowHistory;
    }

    partial void OnShowHistoryChanged(bool value)
    {
        // Flipping between active and history views refilters the chore list and resets the page
        // slots.
        RebuildVisibleChoreList();
    }

    [RelayCommand]
    private void ArchiveResolvedNow()
    {
        // Records every approved or rejected chore id in _manuallyArchivedChoreIds, then switches
        // back to the active view.
        foreach (var chore in _allChores.Where(IsResolved))
        {
            _manuallyArchivedChoreIds.Add(chore.Id);
        }

        ShowHistory = false;
        RebuildVisibleChoreList();
    }

    [RelayCommand]
    private void ClearHistory()
    {
        // Resolved chores go into the cleared set, which RebuildVisibleChoreList filters out of
        // both views until a cold load empties it.
        foreach (var chore in _allChores.Where(IsResolved))
        {
            _clearedHistoryChoreIds.Add(chore.Id);
        }

        ShowHistory = false;
        RebuildVisibleChoreList();
    }

    [RelayCommand]
    private async Task SubmitTimeRequest()
    {
        // Normally the button is disabled in this state. The message covers calls that happen
        // anyway, such as a command invoked directly.
        if (!CanSubmitTimeRequest)
        {
            RequestErrorMessage = "Select a limit type and amount, then try again.";
            return;
        }

        RequestErrorMessage = null!;

        // The scope and its label are captured first, because ResetRequestMoreTimeForm resets
        // SelectedScope before the success text is built.
        var scope = SelectedScope;
        var scopeLabel = TimeExtensionScope.SentenceLabel(scope);

        IsRequestSubmitting = true;
        try
        {
            // The request carries the child id, family, type, minutes, reason and the captured
            // scope. A thrown RequestException with status 409 takes the branch below.
            var response = await _requestMoreTimeService.CreateAsync(_childUserId, new CreateTimeExtensionRequestDTO
            {
                FamilyId = _familyId,
                LimitType = SelectedLimitType,
                RequestedMinutes = RequestedMinutes,
                Reason = RequestReason,
                RequestedScope = scope
            });
            // The reset clears both messages, so the success text is set after it.
            ResetRequestMoreTimeForm();
            // "AutoApproved" reports the granted minutes. Any other status is treated as waiting
            // for a parent.
            RequestSuccessMessage = response.Status == "AutoApproved"
                ? $"Auto-approved — {response.ApprovedMinutes} minutes of extra {scopeLabel} granted."
                : "Request submitted — your parents will review it.";
            // Reloads limits and requests so an auto-approval raises the counters and a new
            // pending request blocks repeats.
            await RefreshPendingApprovalStateAsync();
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Conflict)
        {
            // A 409 means there's no active limit for the limit type + scope — surface
            // just the parent-facing text.
            RequestErrorMessage = $"{RequestMoreTimeServiceErrorCodes.ExtractParentMessage(ex.Message)} Your other limits are still being checked.";
            // After a conflict, limits and scope availability are fetched again so the form and
            // counters match the server's current ceilings.
            await _screenTimeService.GetLimits();
            await _gameTimeService.GetLimits();
            ScreenTimeData = _screenTimeService.Data;
            GameTimeData = _gameTimeService.Data;
            await LoadScopeAvailabilityAsync();
        }
        catch (Exception ex)
        {
            // Any other failure shows the exception message to the child. The finally block always
            // clears the submitting flag.
            RequestErrorMessage = ex.Message;
        }
        finally
        {
            IsRequestSubmitting = false;
        }
    }
    private void UpdateRemainingTimeTexts()
    {
        ScreenTimeRemainingText = FormatRemainingTime(ScreenTimeData);
        GameTimeRemainingText = FormatRemainingTime(GameTimeData);
        // The hero block reads the same data as the two remaining-time strings, so both are
        // refreshed together.
        UpdateHeroValues();
    }

    private void UpdateHeroValues()
    {
        // Without screen-time data every hero field returns to its placeholder. A null lock text
        // also hides the schedule banner.
        if (ScreenTimeData is null)
        {
            HeroRemainingText = "—";
            HeroLimitCaption = string.Empty;
            RailGamingMinutes = 0;
            RailOtherMinutes = 0;
            RailLeftMinutes = 0;
            RailGamingCapFraction = double.NaN;
            GamingLegendText = string.Empty;
            OtherScreenLegendText = string.Empty;
            LeftLegendText = string.Empty;
            GamingCapText = string.Empty;
            ScheduleLockText = null;
            ScheduleKindText = string.Empty;
            return;
        }

        var screenLimit = ScreenTimeData.TimeLimit;
        var screenUsed = ScreenTimeData.TimeUsed;
        // Missing game data counts as a zero limit and zero usage when the formatter splits the
        // rail.
        var gameLimit = GameTimeData?.TimeLimit ?? TimeSpan.Zero;
        var gameUsed = GameTimeData?.TimeUsed ?? TimeSpan.Zero;

        var gamingLeft = ChildOverviewHeroFormatter.GamingRemaining(screenLimit, screenUsed, gameLimit, gameUsed);
        var rail = ChildOverviewHeroFormatter.RailValues(screenLimit, screenUsed, gameLimit, gameUsed);

        // The headline is the screen limit minus screen usage, formatted by
        // ChildOverviewHeroFormatter.Compact.
        HeroRemainingText = ChildOverviewHeroFormatter.Compact(screenLimit - screenUsed);
        HeroLimitCaption = ChildOverviewHeroFormatter.LimitCaption(screenLimit, gameLimit, gamingLeft);
        RailGamingMinutes = rail.GamingUsedMinutes;
        RailOtherMinutes = rail.OtherUsedMinutes;
        RailLeftMinutes = rail.LeftMinutes;
        RailGamingCapFraction = rail.GamingCapFraction ?? double.NaN;
        GamingLegendText = $"Gaming {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(rail.GamingUsedMinutes))}";
        OtherScreenLegendText = $"Other screen {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(rail.OtherUsedMinutes))}";
        LeftLegendText = $"Left {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(rail.LeftMinutes))}";
        GamingCapText = ChildOverviewHeroFormatter.GamingCapText(gameLimit, screenLimit);

        // The lock text comes from the screen limit's time range, so it is refreshed on every
        // usage tick.
        ScheduleLockText = ChildOverviewHeroFormatter.LockText(ScreenTimeData.TimeRange);
        ScheduleKindText = ChildOverviewHeroFormatter.ScheduleKindText(DateTime.Now.DayOfWeek);
    }

    private static string FormatRemainingTime(TimeUsageData? data)
    {
        if (data == null)
        {
            // A missing limit shows a dash rather than a zero, matching the hero placeholder.
            return "—";
        }

        return RemainingTimeFormatter.FormatFromUsage(data.TimeLimit, data.TimeUsed);
    }    private async Task LoadChildRequestsAsync(int? token = null)
    {
        // Without both ids there is nothing to query. The request lists and their module flag stay
        // as they are.
        if (string.IsNullOrWhiteSpace(_childUserId) || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        try
        {
            // Fetches up to 200 requests with no filter. They are split into pending and history
            // using each item's IsPending.
            var requests = await _requestMoreTimeService.GetRequestsAsync(_childUserId, _familyId, null, 200);
            // As with chores, untokened calls always apply their result.
            if (token.HasValue && !_retention.IsCurrent(token.Value))
            {
                return;
            }
            ChildPendingRequests.Clear();
            ChildHistoryRequests.Clear();
            foreach (var dto in requests)
            {
                var item = TimeExtensionRequestItem.FromDTO(dto);
                if (item.IsPending) ChildPendingRequests.Add(item);
                else ChildHistoryRequests.Add(item);
            }

            // History is re-sorted by response time, newest first, by clearing and re-adding the
            // sorted items.
            var sortedHistoryRequests = ChildHistoryRequests
                .OrderByDescending(request => request.RespondedAt)
                .ToList();
            ChildHistoryRequests.Clear();
            foreach (var request in sortedHistoryRequests)
            {
                ChildHistoryRequests.Add(request);
            }

            OnPropertyChanged(nameof(HasChildPendingRequests));
            OnPropertyChanged(nameof(HasChildHistoryRequests));
            OnPropertyChanged(nameof(HasPendingRequestForSelectedType));
            OnPropertyChanged(nameof(PendingRequestBlockedMessage));
            OnPropertyChanged(nameof(CanSubmitTimeRequest));
            _hasLoadedRequestsModule = true;
            SaveChildOverviewSnapshot();
        }
        catch (RequestException ex) when (
            string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase)
            || ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            // With requests not entitled, or a 403, the module counts as loaded and the lists are
            // left untouched, so the cache can record the module.
            _hasLoadedRequestsModule = true;
            SaveChildOverviewSnapshot();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load time extension requests for child overview.");
        }
    }

    private void RebuildVisibleChoreList()
    {
        // Cleared ids are dropped first, so they appear in neither view.
        IEnumerable<ChoreRewardItem> filteredChores = _allChores
            .Where(chore => !_clearedHistoryChoreIds.Contains(chore.Id));

        if (ShowHistory)
        {
            // History shows resolved quests, most recent outcome first (reward grant
            // time once granted, else completion/creation).
            filteredChores = filteredChores
                .Where(IsResolved)
                .OrderByDescending(c => c.RewardGrantedAt ?? c.CompletedAt ?? c.CreatedAt);
        }
        else
        {
            // Active quests for a child: anything awaiting a claim (Available or PendingApproval)
            filteredChores = filteredChores
                .Where(chore => chore.IsAvailable || chore.IsPendingApproval)
                .OrderByDescending(c => c.CreatedAt);
        }

        // The visible list is rebuilt in full. RebuildQuestPage then updates the four visible
        // slots one by one, so the list the view binds to changes only where items differ.
        AvailableChores.Clear();
        foreach (var chore in filteredChores)
        {
            AvailableChores.Add(chore);
        }

        OnPropertyChanged(nameof(HasAvailableChores));
        RebuildQuestPage();
    }

    /// <summary>
    /// Only approved or rejected chores count as resolved. Available and pending ones are active.
    /// </summary>
    private static bool IsResolved(ChoreRewardItem chore) => chore.IsApproved || chore.IsRejected;

    /// <summary>Updates the "Hi, {name}!" greeting when a ProfileUpdatedMessage arrives.</summary>
    internal void ApplyProfileName(string? name)
    {
        // A blank name falls back to "Hi!".
        GreetingTitle = string.IsNullOrWhiteSpace(name) ? "Hi!" : $"Hi, {name}!";
    }

    public void Dispose()
    {
        // Exchange empties the field before cancelling, so a later OnNavigatedFrom or event
        // handler finds nothing to cancel twice.
        var ct = Interlocked.Exchange(ref _overviewLoadCancellation, null);
        ct?.Cancel();
        ct?.Dispose();
        _currentUserService.InfoCleared -= OnSessionCleared;
        _currentUserService.ActiveFamilyChanged -= OnActiveFamilyChanged;
        if (_childTimeBankOfferCoordinator is not null)
        {
            _childTimeBankOfferCoordinator.TimeBankContinuationChanged -= OnTimeBankContinuationChanged;
        }

        _refreshWhileOpen.Stop();
        // Messenger registrations go last so no message handler runs on a disposed instance.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private void OnActiveFamilyChanged()
    {
        // The in-flight load is cancelled and cached overview snapshots are invalidated before
        // anything is rebuilt for the new family.
        _overviewLoadCancellation?.Cancel();
        _overviewSnapshotCoordinator?.InvalidateAll();
        EnqueueOnUiThread(async () =>
        {
            // Without a family role the screen is cleared and the landing cache dropped, rather
            // than loading data for nothing.
            if (!_currentUserService.HasFamilyRole())
            {
                ApplyNoFamilyState();
                return;
            }

            // Per-family state is reset: game-usage fallbacks, the sync flag and the retention
            // token, so loads started before the switch are rejected.
            _lastKnownTodayGameUsageMinutesByChild.Clear();
            _sessionsSyncedForCurrentLoad = false;
            _retention.Reset();
            _hasRenderedContent = false;
            // When the page is not showing, the reset is enough. The next OnNavigatedTo runs a
            // cold load.
            if (Volatile.Read(ref _isPageSelected) == 0)
            {
                return;
            }

            if (_overviewSnapshotCoordinator is not null)
            {
                // With a coordinator, the full navigation flow is reused for the new family.
                OnNavigatedTo(null!);
                return;
            }

            var cached = _landingPageCache.TryGetChildOverview();
            // Without a coordinator, a cached snapshot is shown first, after clearing the old
            // family's collections.
            if (cached?.HasAnyModule == true)
            {
                ClearChildOverviewCollectionsForColdLoad();
                ApplyChildOverviewSnapshot(cached);
            }

            _familyId = _currentUserService.GetFamilyId() ?? string.Empty;
            _childUserId = _currentUserService.GetFamilyMemberUserId() ?? string.Empty;
            try
            {
                await _screenTimeService.GetLimits();
                await _gameTimeService.GetLimits();
                ScreenTimeData = _screenTimeService.Data;
                GameTimeData = _gameTimeService.Data;
                await RefreshUsageFromPersistedStateAsync();
                UpdateRemainingTimeTexts();
                RefreshTimeBankStatus();
                // Only the allowance and weekly usage are reloaded on this path, and the weekly
                // load starts a fresh retention token.
                await LoadWeeklyUsageAsync(_retention.BeginLoad());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to refresh child overview after active family change.");
            }
        });
    }

    private void ApplyNoFamilyState()
    {
        // Ids and every collection are cleared, and the landing cache is dropped, so the next user
        // or family does not see this child's data.
        _familyId = string.Empty;
        _childUserId = string.Empty;
        ClearChildOverviewCollectionsForColdLoad();
        _landingPageCache.ClearChildOverview();
        _hasRenderedContent = false;
        _retention.Reset();
    }

    internal void ApplyWeeklySummary(OverviewWeeklySummaryDTO? summary)
    {
        _weeklySummary = summary;
        // Null clears Week, which shows the weekly empty state as false. The peak is computed over
        // this single summary.
        Week = summary is null
            ? null
            : new WeeklySummaryView(summary, WeeklySummaryView.PeakDayMinutes([summary]));
    }

    private void ClearChildOverviewCollectionsForColdLoad()
    {
        // Clears every module and then resets the page and the Time Bank. RebuildQuestPage runs
        // after AvailableChores is emptied, so QuestPage empties and the index clamps back to 0.
        WeeklyBarPoints.Clear();
        ApplyWeeklySummary(null);
        _allChores.Clear();
        _manuallyArchivedChoreIds.Clear();
        _clearedHistoryChoreIds.Clear();
        AvailableChores.Clear();
        ChildPendingRequests.Clear();
        RebuildQuestPage();
        ChildHistoryRequests.Clear();
        ScreenTimeData = null;
        // Null balances also close the paused banner, because the pause flag is reset to false.
        ApplyTimeBankBalance(null, null);
        GameTimeData = null;
        BreakTimerData = null;
        OnPropertyChanged(nameof(HasAvailableChores));
        OnPropertyChanged(nameof(HasChildPendingRequests));
        OnPropertyChanged(nameof(HasChildHistoryRequests));
        OnPropertyChanged(nameof(HasBreakTimer));
        _hasLoadedAllowanceModule = false;
        _hasLoadedWeeklyUsageModule = false;
        _hasLoadedChoresModule = false;
        _hasLoadedRequestsModule = false;
    }

    private void ApplyChildOverviewSnapshot(ChildOverviewSnapshot snapshot)
    {
        GreetingTitle = snapshot.GreetingTitle;
        // The Time Bank is restored only when the snapshot has a balance. A stored pause counts
        // only while it is still active for today's date.
        if (snapshot.TimeBankScreenMinutes is not null || snapshot.TimeBankGameMinutes is not null)
        {
            ApplyTimeBankBalance(
                snapshot.TimeBankScreenMinutes,
                snapshot.TimeBankGameMinutes,
                TimeBankPauseText.IsStillActive(snapshot.TimeBankPaused, snapshot.TimeBankPausedThroughDate,
                    DateOnly.FromDateTime(DateTime.Now)),
                snapshot.TimeBankPausedThroughDate);
        }
        CurrentDate = snapshot.CurrentDate;
        // The allowance module may not have loaded on the device that wrote this
        // cache: leave the counters for a live fill instead of restoring a
        // misleading all-zero limit.
        if (snapshot.ScreenTime is not null)
        {
            ScreenTimeData = LandingPageSnapshotMapper.ToTimeUsageData(snapshot.ScreenTime);
        }

        if (snapshot.GameTime is not null)
        {
            GameTimeData = LandingPageSnapshotMapper.ToTimeUsageData(snapshot.GameTime);
        }
        if (snapshot.BreakTimer is not null)
        {
            BreakTimerData = LandingPageSnapshotMapper.ToBreakTimerData(snapshot.BreakTimer);
            OnPropertyChanged(nameof(HasBreakTimer));
        }

        UpdateRemainingTimeTexts();

        // Empty lists in the snapshot leave the current chart, chores and requests alone rather
        // than blanking them.
        if (snapshot.WeeklyBarPoints is { Count: > 0 })
        {
            ReplaceWeeklyBarPoints(snapshot.WeeklyBarPoints.Select(LandingPageSnapshotMapper.ToWeeklyBarPoint).ToList());
        }

        ApplyWeeklySummary(snapshot.WeeklySummary);

        if (snapshot.AvailableChores is { Count: > 0 })
        {
            _allChores.Clear();
            foreach (var chore in snapshot.AvailableChores.Select(LandingPageSnapshotMapper.ToChoreRewardItem))
            {
                _allChores.Add(chore);
            }

            RebuildVisibleChoreList();
        }

        if (snapshot.PendingRequests is { Count: > 0 })
        {
            ChildPendingRequests.Clear();
            foreach (var request in snapshot.PendingRequests.Select(LandingPageSnapshotMapper.ToTimeExtensionRequestItem))
            {
                ChildPendingRequests.Add(request);
            }
        }

        if (snapshot.HistoryRequests is { Count: > 0 })
        {
            ChildHistoryRequests.Clear();
            foreach (var request in snapshot.HistoryRequests.Select(LandingPageSnapshotMapper.ToTimeExtensionRequestItem))
            {
                ChildHistoryRequests.Add(request);
            }
        }

        OnPropertyChanged(nameof(HasAvailableChores));
        OnPropertyChanged(nameof(HasChildPendingRequests));
        OnPropertyChanged(nameof(HasChildHistoryRequests));
        // The module flags copy the snapshot, so a later save does not drop modules this snapshot
        // carried.
        _hasRenderedContent = snapshot.HasAnyModule;
        _hasLoadedAllowanceModule = snapshot.HasAllowanceModule;
        _hasLoadedWeeklyUsageModule = snapshot.HasWeeklyUsageModule;
        _hasLoadedChoresModule = snapshot.HasChoresModule;
        _hasLoadedRequestsModule = snapshot.HasRequestsModule;
    }

    private void SaveChildOverviewSnapshot()
    {
        // Only child sessions write the child overview cache.
        if (!_currentUserService.IsChild())
        {
            return;
        }

        var snapshot = new ChildOverviewSnapshot
        {
            Partition = LandingPageSnapshotMapper.CreatePartitionMetadata(_userInfoStorageService),
            GreetingTitle = GreetingTitle,
            CurrentDate = CurrentDate,
            // Null out modules that never loaded: persisting the all-zero placeholder
            // would flash an absurd limit on the next launch instead of the loading state.
            ScreenTime = _hasLoadedAllowanceModule && ScreenTimeData is not null
                ? LandingPageSnapshotMapper.ToTimeUsageSnapshot(ScreenTimeData)
                : null,
            GameTime = _hasLoadedAllowanceModule && GameTimeData is not null
                ? LandingPageSnapshotMapper.ToTimeUsageSnapshot(GameTimeData)
                : null,
            BreakTimer = BreakTimerData is null
                ? null
                : LandingPageSnapshotMapper.ToBreakTimerSnapshot(BreakTimerData),
            WeeklyBarPoints = _hasLoadedWeeklyUsageModule
                ? WeeklyBarPoints.Select(LandingPageSnapshotMapper.ToWeeklyBarPointSnapshot).ToList()
                : null,
            WeeklySummary = _weeklySummary,
            AvailableChores = _hasLoadedChoresModule
                ? AvailableChores.Select(LandingPageSnapshotMapper.ToChoreRewardSnapshot).ToList()
                : null,
            PendingRequests = _hasLoadedRequestsModule
                ? ChildPendingRequests.Select(LandingPageSnapshotMapper.ToTimeExtensionRequestSnapshot).ToList()
                : null,
            HistoryRequests = _hasLoadedRequestsModule
                ? ChildHistoryRequests.Select(LandingPageSnapshotMapper.ToTimeExtensionRequestSnapshot).ToList()
                : null,
            TimeBankScreenMinutes = _timeBankScreenMinutes,
            TimeBankGameMinutes = _timeBankGameMinutes,
            TimeBankPaused = _timeBankPaused,
            TimeBankPausedThroughDate = _timeBankPausedThroughDate
        };

        // A snapshot with no module is not stored, so it cannot replace a useful cached one.
        if (!snapshot.HasAnyModule)
        {
            return;
        }

        _landingPageCache.SaveChildOverview(snapshot);
    }

    private void UpdateModuleLoadingFlagsFromSnapshot(ChildOverviewSnapshot snapshot)
    {
        // Each module shows its spinner only if the snapshot lacked it.
        IsAllowanceLoading = !snapshot.HasAllowanceModule;
        IsWeeklyUsageLoading = !snapshot.HasWeeklyUsageModule;
        IsChoresLoading = !snapshot.HasChoresModule;
        IsRequestsLoading = !snapshot.HasRequestsModule;
    }
    private void LogTimeToFirstContent(DateTime loadStartedUtc, string source)
    {
        if (_loggedFirstContentForNavigation)
        {
            return;
        }

        _loggedFirstContentForNavigation = true;
        // Elapsed time is clamped at 0 and reported both as an event and as a metric.
        var elapsedMilliseconds = (int)Math.Max(0, (DateTime.UtcNow - loadStartedUtc).TotalMilliseconds);
        _telemetryLogger.LogEvent("TimeToFirstContent", new Dictionary<string, string>
        {
            ["Role"] = _currentUserService.GetFamilyRole().GetDescription(),
            ["Source"] = source,
            ["ElapsedMs"] = elapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["Page"] = "ChildOverview"
        });
        _telemetryLogger.LogMetric("Overview.TimeToFirstContentMs.Child", elapsedMilliseconds);
    }

    private void OnSessionCleared()
    {
        // Cancels the load and invalidates cached overviews right away. Clearing the view is
        // queued on the UI thread, and a missing dispatcher throws to the service that raised the
        // event.
        _overviewLoadCancellation?.Cancel();
        _overviewSnapshotCoordinator?.InvalidateAll();
        EnqueueOnUiThread(ApplyNoFamilyState);
    }

    private void EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        // A successful TryEnqueue returns. Otherwise the failure is logged and thrown, and the
        // message handlers catch it.
        var queue = ResolveDispatcherQueue();
        if (queue is not null && queue.TryEnqueue(action))
        {
            return;
        }

        _logger.LogWarning(
            "EnqueueOnUiThread: ResolveDispatcherQueue returned null or TryEnqueue failed. Action '{Action}' cannot be dispatched to the UI thread.",
            action.Method.Name);
        // Throw instead of silently dropping the action; callers catch and log it.
        throw new InvalidOperationException(
            $"EnqueueOnUiThread: cannot dispatch '{action.Method.Name}' — UI dispatcher is unavailable. "
            + "This operation must run on the UI thread.");
    }

    private DispatcherQueue? ResolveDispatcherQueue()
    {
        // The queue captured at construction is preferred. The main window's queue is used only
        // when construction ran off the UI thread.
        if (_dispatcherQueue is not null)
        {
            return _dispatcherQueue;
        }

        // Guard against ViewModels being constructed before App.MainWindow is set.
        try
        {
            // MainWindow can still be unset or unavailable this early, and any failure yields
            // null.
            return App.MainWindow?.DispatcherQueue;
        }
        catch
        {
            return null;
        }
    }

    private static DispatcherQueue? TryGetDispatcherQueue()
    {
        try
        {
            // Returns the calling thread's queue, which is null on threads without one. Any
            // exception also yields null.
            return DispatcherQueue.GetForCurrentThread();
        }
        catch
        {
            return null;
        }
    }
}
