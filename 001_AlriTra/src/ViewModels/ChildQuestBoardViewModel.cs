/*
 * Drives a child's quest board: it loads the child's chores, sorts them into ready, waiting and
 * recently denied lists, and lets the child turn a quest in. Loads go through LoadAsync or
 * RefreshAsync, which share one in-flight task, and every load ends in ApplyChildDataAsync. A
 * turn-in updates the lists at once, before the server call returns; a local map keeps that state
 * until a later load confirms it. Parent decisions newer than a per-child watermark, stored in
 * local settings, queue up and are shown one batch at a time, only while no overlay is open. While
 * the page is active and the window is visible, a timer and quest notifications trigger quiet
 * reloads.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.ViewModels;

public partial class ChildQuestBoardViewModel : ObservableObject, INavigationAware
{
    private readonly IQuestDataLoader _loader;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly ILocalSettingsService _localSettings;
    private readonly INotificationBadgeService _notificationBadge;
    private readonly TimeProvider _timeProvider;
    private readonly IUiDispatcher _uiDispatcher;
    private readonly INavigationService? _navigationService;

    /// <summary>
    /// Chores from the latest load, with local turn-ins laid over them; all three visible lists are
    /// rebuilt from this one list.
    /// </summary>
    private readonly List<ChoreRewardItem> _allChores = new();
    /// <summary>
    /// Grows for the life of the view model, so a notification id triggers a reload only the first
    /// time it is seen.
    /// </summary>
    private readonly HashSet<string> _seenNotificationIds = new(StringComparer.Ordinal);
    /// <summary>
    /// Approved or rejected chores not yet shown, in DecidedAt order; ShowPendingDecisions drains
    /// this queue once no overlay is open.
    /// </summary>
    private readonly List<ChoreRewardItem> _pendingDecisions = new();
    /// <summary>
    /// Chore id mapped to the UTC time the child turned it in on this device; kept until a load
    /// shows the chore as no longer available.
    /// </summary>
    private readonly Dictionary<string, DateTime> _localTurnIns = new(StringComparer.Ordinal);

    /// <summary>
    /// Set by a full load and needed by the light reload and by MarkDoneAsync.
    /// </summary>
    private string? _familyId;
    private string? _childUserId;
    private string? _childName;
    private bool _hasLoaded;
    private bool _isWindowVisible = true;
    private bool _isActive;
    private ITimer? _pollTimer;
    private Task? _refreshTask;
    /// <summary>
    /// Quest id passed on navigation; used once, after the next load finishes, then cleared.
    /// </summary>
    private string? _openConfirmForId;
    /// <summary>
    /// Newest DecidedAt already shown or accepted as old; null until the saved value is read or
    /// first written.
    /// </summary>
    private DateTime? _celebratedUpTo;
    /// <summary>
    /// Child data whose level and balances are held back while a celebration is on screen.
    /// </summary>
    private ChoreRewardChildGroup? _heldBalances;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent), nameof(ShowSkeleton))]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent))]
    private bool _showUpgrade;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasInfo))]
    private string? _infoMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsConfirmOpen), nameof(IsOverlayOpen))]
    private ChildQuestRow? _confirmQuest;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOverlayOpen))]
    private ChildQuestRow? _turnedInQuest;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOverlayOpen))]
    private ApprovalCelebration? _celebration;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasLevel))]
    private QuestLevelSummary? _level;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GameTimeBalanceText))]
    private int _gameTimeBalanceMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScreenTimeBalanceText))]
    private int _screenTimeBalanceMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GameTimeWeeklyText))]
    private int _gameTimeThisWeekMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScreenTimeWeeklyText))]
    private int _screenTimeThisWeekMinutes;

    public ChildQuestBoardViewModel(
        IQuestDataLoader loader,
        IChoreRewardsService choreRewardsService,
        ILocalSettingsService localSettings,
        INotificationBadgeService notificationBadge,
        TimeProvider timeProvider,
        IUiDispatcher uiDispatcher,
        INavigationService? navigationService = null)
    {
        _navigationService = navigationService;
        _loader = loader;
        _choreRewardsService = choreRewardsService;
        _localSettings = localSettings;
        _notificationBadge = notificationBadge;
        _timeProvider = timeProvider;
        _uiDispatcher = uiDispatcher;
    }

    public ObservableCollection<ChildQuestRow> ReadyQuests { get; } = new();
    public ObservableCollection<ChildQuestRow> WaitingQuests { get; } = new();
    public ObservableCollection<ChildQuestRow> DeniedQuests { get; } = new();

    public event EventHandler<ChildQuestRow>? TurnInLanded;
    public event EventHandler<ApprovalCelebration>? RewardsLanded;

    public bool HasLevel => Level is not null;
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public bool HasInfo => !string.IsNullOrEmpty(InfoMessage);
    public bool IsConfirmOpen => ConfirmQuest is not null;
    public bool IsOverlayOpen => ConfirmQuest is not null || TurnedInQuest is not null || Celebration is not null;
    /// <summary>
    /// The skeleton shows only during the first load; later loads keep the existing content
    /// visible.
    /// </summary>
    public bool ShowSkeleton => IsLoading && !_hasLoaded;
    public bool ShowContent => !ShowUpgrade && !ShowSkeleton;
    public bool HasReady => ReadyQuests.Count > 0;
    public bool HasWaiting => WaitingQuests.Count > 0;
    public bool HasDenied => DeniedQuests.Count > 0;
    public string ReadyEmptyTitle => HasWaiting ? "All done for now" : "No quests yet";
    public string ReadyEmptyText => HasWaiting
        ? "Nice work! A parent will check what you turned in."
        : "When a parent gives you a quest, it shows up here.";
    public string Subtitle => $"{ReadyQuests.Count} ready to do · {WaitingQuests.Count} waiting for a parent";
    public string GameTimeBalanceText => QuestFormat.Duration(GameTimeBalanceMinutes);
    public string ScreenTimeBalanceText => QuestFormat.Duration(ScreenTimeBalanceMinutes);
    public string GameTimeWeeklyText => QuestFormat.WeeklyDelta(GameTimeThisWeekMinutes);
    public string ScreenTimeWeeklyText => QuestFormat.WeeklyDelta(ScreenTimeThisWeekMinutes);

    /// <summary>
    /// Most recent load or refresh started by navigation, window visibility, a notification or the
    /// poll timer.
    /// </summary>
    public Task LoadTask { get; private set; }
    public static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan DeniedWindow = TimeSpan.FromDays(7);

    public void OnNavigatedTo(object parameter)
    {
        // A non-string parameter clears any pending request to open the confirm dialog.
        _openConfirmForId = parameter as string;
        // Guards against a second subscription when the page is navigated to again while already
        // active.
        if (!_isActive)
        {
            _isActive = true;
            _notificationBadge.NotificationsRefreshed += OnNotificationsRefreshed;
            UpdatePolling();
        }

        LoadTask = LoadAsync();
    }

    public void OnNavigatedFrom()
    {
        if (_isActive)
        {
            _isActive = false;
            _notificationBadge.NotificationsRefreshed -= OnNotificationsRefreshed;
            UpdatePolling();
        }

        // Closes any open confirm dialog so it is not still open when the page is shown again.
        ConfirmQuest = null;
    }

    public void SetWindowVisible(bool isVisible)
    {
        if (_isWindowVisible == isVisible) return;

        _isWindowVisible = isVisible;
        UpdatePolling();

        // Coming back into view runs a quiet refresh, so changes made while hidden appear without
        // the spinner.
        if (isVisible && _isActive)
            LoadTask = RefreshAsync();
    }

    [RelayCommand]
    private Task Refresh() => LoadAsync();

    [RelayCommand]
    private void OpenRewards()
        => _navigationService?.NavigateTo(typeof(ChildRewardsViewModel).FullName!, null);

    public Task RefreshAsync()
    {
        var task = _refreshTask;
        // Joins the load already running instead of starting a second one; if a full load is
        // requested during a quiet refresh, the caller gets the quiet task and no spinner is
        // shown.
        if (task is not null && !task.IsCompleted) return _refreshTask!;
        return _refreshTask = LoadCoreAsync(quiet: true);
    }

    public Task LoadAsync()
    {
        var task = _refreshTask;
        if (task is not null && !task.IsCompleted) return _refreshTask!;
        return _refreshTask = LoadCoreAsync(quiet: false);
    }

    private async Task LoadCoreAsync(bool quiet)
    {
        if (!quiet)
        {
            IsLoading = true;
            ErrorMessage = null;
        }

        try
        {
            // The light reload fetches only this child's data; any failure except a queued offline
            // request falls back to the full load.
            if (quiet && CanLightReload())
            {
                try
                {
                    var me = await _loader.LoadChildAsync(
                        _familyId!, _childUserId!, _childName ?? string.Empty, CancellationToken.None);
                    await ApplyChildDataAsync(me);
                    return;
                }
                catch (Exception ex) when (ex is not OfflineRequestQueuedException)
                {
                    // Fall through to the full load.
                }
            }

            // Sets _hasLoaded even when the snapshot is null, so the skeleton does not show again.
            var snapshot = await _loader.LoadAsync();
            _hasLoaded = true;

            // No snapshot clears the family and child identity, so CanLightReload is false until a
            // full load succeeds.
            if (snapshot is null)
            {
                _familyId = null;
                _childUserId = null;
                _childName = null;
                _allChores.Clear();
                Rebuild();
                return;
            }

            _familyId = snapshot.FamilyId;
            ShowUpgrade = snapshot.ShowUpgrade;

            // Only the first child in the snapshot is shown.
            var firstChild = snapshot.Children.FirstOrDefault();
            if (firstChild is null)
            {
                _allChores.Clear();
                Rebuild();
                return;
            }

            await ApplyChildDataAsync(firstChild);
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            // Quiet reloads fail without a message so a background poll does not put an error on
            // the board.
            if (!quiet)
                ErrorMessage = "Could not load your quests. Check your connection and try again.";
        }
        finally
        {
            if (!quiet) IsLoading = false;
        }
    }

    private bool CanLightReload() => _hasLoaded
                                     && !ShowUpgrade
                                     && !string.IsNullOrEmpty(_familyId)
                                     && !string.IsNullOrEmpty(_childUserId);

    private async Task ApplyChildDataAsync(ChoreRewardChildGroup me)
    {
        _childUserId = me.UserId;
        _childName = me.Name;

        // Must run before the copy, because it changes the loaded items in place to keep turn-ins
        // the server has not recorded yet.
        KeepLocalTurnIns(me.Chores);
        _allChores.Clear();
        _allChores.AddRange(me.Chores);
        Rebuild();

        // Collects decisions after Rebuild so the watermark is taken from the new chore list.
        await CollectNewDecisionsAsync();
        if (_pendingDecisions.Any(c => c.IsApproved) || Celebration is not null)
        {
            // Hold the balances until the celebration is dismissed, or they'd
            // jump to their new value while the confetti is still on screen.
            _heldBalances = me;
            // The level is set here only if there is none yet, so the board is not blank while the
            // update is held back.
            if (Level is null)
                ApplyLevel(me.Progress);
        }
        else
        {
            ApplyLevel(me.Progress);
            ApplyBalances(me);
        }
        // This runs after the pending decisions so that, if a celebration has just opened,
        // IsOverlayOpen blocks the requested confirm, and the id is still cleared.
        ShowPendingDecisions();

        OpenRequestedConfirm();
    }

    [RelayCommand]
    private void RequestTurnIn(ChildQuestRow? quest)
    {
        // Ignored while any overlay is open, so the confirm cannot cover a celebration or turn-in
        // screen.
        if (quest is not null && quest.Chore.CanMarkDone && !IsOverlayOpen)
            ConfirmQuest = quest;
    }

    // Opened from elsewhere in the app. Deferred until the board has loaded.
    private void OpenRequestedConfirm()
    {
        var id = _openConfirmForId;
        _openConfirmForId = null;
        if (id is null) return;

        // Only a quest in the ready list can be opened; an unknown or already turned-in id is
        // dropped.
        var quest = ReadyQuests.FirstOrDefault(q => q.Id == id);
        if (quest is not null) RequestTurnIn(quest);
    }

    [RelayCommand]
    private void CancelTurnIn()
    {
        ConfirmQuest = null;
        ShowPendingDecisions();
    }

    [RelayCommand]
    private async Task ConfirmTurnInAsync()
    {
        var quest = ConfirmQuest;
        // A missing family id or a quest that can no longer be marked done just closes the dialog.
        if (quest is null || !quest.Chore.CanMarkDone || string.IsNullOrEmpty(_familyId))
        {
            ConfirmQuest = null;
            return;
        }

        var chore = quest.Chore;
        var previousCompletedAt = chore.CompletedAt;

        ErrorMessage = null;
        InfoMessage = null;

        // Optimistic: the quest moves straight into the waiting section.
        chore.Status = nameof(ChildChoreRewardStatus.PendingApproval);
        chore.CompletedAt = _timeProvider.GetUtcNow().UtcDateTime;
        // Recorded so a poll that runs before the server has caught up does not move the quest
        // back to ready.
        _localTurnIns[chore.Id] = chore.CompletedAt.Value;
        Rebuild();

        // Shows the newly built waiting row, and falls back to the tapped row if it is not in that
        // list.
        TurnedInQuest = WaitingQuests.FirstOrDefault(q => q.Id == chore.Id) ?? quest;
        ConfirmQuest = null;

        try
        {
            await _choreRewardsService.MarkDoneAsync(chore.ChildUserId, chore.Id, _familyId);
        }
        catch (OfflineRequestQueuedException)
        {
            // The local turn-in stays in place; only a message tells the child it will be sent
            // later.
            InfoMessage = "You're offline. Your quest will be turned in when you're back online.";
        }
        catch
        {
            _localTurnIns.Remove(chore.Id);
            // A reload during the call may have replaced the list, so both the matching items in
            // _allChores and the original object are reset to Available.
            foreach (var item in _allChores.Where(c => c.Id == chore.Id).Append(chore).Distinct())
            {
                item.Status = "Available";
                item.CompletedAt = previousCompletedAt;
            }

            // Closes the turned-in overlay only if it still shows this quest.
            if (TurnedInQuest?.Id == chore.Id) TurnedInQuest = null;
            Rebuild();

            ErrorMessage = $"Could not turn in \"{chore.Title}\". Try again.";
            ShowPendingDecisions();
        }
    }

    [RelayCommand]
    private void DismissTurnedIn()
    {
        // The overlay is cleared before TurnInLanded is raised, so handlers see IsOverlayOpen
        // false.
        var completed = TurnedInQuest;
        TurnedInQuest = null;

        if (completed is not null)
            TurnInLanded?.Invoke(this, completed);

        ShowPendingDecisions();
    }

    [RelayCommand]
    private void DismissCelebration()
    {
        var celebration = Celebration;
        Celebration = null;

        if (_heldBalances is not null)
        {
            // Example: after two approvals arrive one after another, the balances stay held until
            // the second celebration is dismissed.
            if (!_pendingDecisions.Any(c => c.IsApproved))
            {
                // A new decision could arrive while the celebration is open and
                // flush another one on top, so only apply when there's none left.
                ApplyLevel(_heldBalances.Progress);
                ApplyBalances(_heldBalances);
                _heldBalances = null;
            }
        }

        if (celebration is not null)
            RewardsLanded?.Invoke(this, celebration);

        // Shows any decisions that queued up while this celebration was open.
        ShowPendingDecisions();
    }

    private void OnNotificationsRefreshed(IReadOnlyList<ApiNotification> notifications)
    {
        var changed = false;
        foreach (var n in notifications)
        {
            // Add returns false for an id already seen, so only new quest notifications count.
            if (IsQuestNotification(n) && _seenNotificationIds.Add(n.Id))
                changed = true;
        }

        if (changed)
            _uiDispatcher.Run(() =>
            {
                if (_isActive) LoadTask = RefreshAsync();
            });
    }

    private static bool IsQuestNotification(ApiNotification n) =>
        !string.IsNullOrEmpty(n.Id)
        && !string.IsNullOrEmpty(n.Metadata)
        && n.Metadata.Contains("choreTitle", StringComparison.OrdinalIgnoreCase);

    private void UpdatePolling()
    {
        var shouldPoll = _isActive && _isWindowVisible;

        // The timer fires first after 30 seconds and then every 30 seconds; it exists only while
        // the page is active and the window is visible.
        if (shouldPoll && _pollTimer is null)
        {
            _pollTimer = _timeProvider.CreateTimer(
                _ => _uiDispatcher.Run(() =>
                {
                    // Ticks are sent to the UI thread and go through RefreshAsync, so a tick
                    // during a running load joins that load.
                    if (_isActive) LoadTask = RefreshAsync();
                }),
                null, PollInterval, PollInterval);
        }
        else if (!shouldPoll && _pollTimer is not null)
        {
            _pollTimer.Dispose();
            _pollTimer = null;
        }
    }

    // The reload is what reveals progress the child just made, so a stale API
    // row must not stomp the locally-applied state for a second or two.
    private void KeepLocalTurnIns(IReadOnlyCollection<ChoreRewardItem> loaded)
    {
        foreach (var chore in loaded)
        {
            // Example: the child turned in X at 10:00 and the poll still reports X as available,
            // so X is set to PendingApproval with CompletedAt 10:00.
            if (!_localTurnIns.TryGetValue(chore.Id, out var turnedInAt)) continue;

            if (chore.IsAvailable)
            {
                // Still reading as not done — keep what we set.
                chore.Status = nameof(ChildChoreRewardStatus.PendingApproval);
                chore.CompletedAt = turnedInAt;
            }
            else
            {
                // The API has caught up, so it is the source of truth again.
                _localTurnIns.Remove(chore.Id);
            }
        }

        // Local entries for chores no longer returned are dropped, so the map only holds chores
        // that still exist.
        var loadedIds = loaded.Select(c => c.Id).ToHashSet(StringComparer.Ordinal);
        foreach (var id in _localTurnIns.Keys.Where(id => !loadedIds.Contains(id)).ToList())
            _localTurnIns.Remove(id);
    }

    // Without a saved watermark, decisions already on record must not trigger a
    // celebration. From then on every poll collects the new ones.
    private async Task CollectNewDecisionsAsync()
    {
        if (string.IsNullOrEmpty(_childUserId)) return;

        // Newest decision time among approved and rejected chores, or DateTime.MinValue when none
        // has a DecidedAt.
        var watermark = _allChores
            .Where(c => c.IsApproved || c.IsRejected)
            .Select(c => c.DecidedAt)
            .Where(at => at.HasValue)
            .Select(at => at!.Value)
            .DefaultIfEmpty(DateTime.MinValue)
            .Max();

        if (_celebratedUpTo is null)
        {
            var saved = await _localSettings.ReadSettingAsync<long?>(WatermarkKey(_childUserId));
            // On the first run for this child, the current newest decision becomes the saved
            // watermark and nothing is queued.
            if (saved is null)
            {
                await SaveWatermarkAsync(watermark);
                return;
            }
            // The saved value is stored as DateTime ticks.
            _celebratedUpTo = new DateTime(saved.Value);
        }

        var queued = _pendingDecisions.Select(c => c.Id).ToHashSet(StringComparer.Ordinal);
        var shown = Celebration?.Quests.Select(q => q.Id).ToHashSet(StringComparer.Ordinal)
                    ?? new HashSet<string>();

        // Example: with a watermark of 09:00, a chore approved at 09:05 is queued unless it is
        // already queued or already in the open celebration.
        foreach (var chore in _allChores
                     .Where(c => (c.IsApproved || c.IsRejected)
                                 && c.DecidedAt is { } at && at > _celebratedUpTo)
                     .Where(c => !queued.Contains(c.Id) && !shown.Contains(c.Id))
                     .OrderBy(c => c.DecidedAt))
            _pendingDecisions.Add(chore);
    }

    // Shows the decisions that queued up while an overlay was open.
    private void ShowPendingDecisions()
    {
        // The whole queue waits while any overlay is open; an empty queue or unknown child does
        // nothing.
        if (_pendingDecisions.Count == 0 || IsOverlayOpen || string.IsNullOrEmpty(_childUserId)) return;

        // The whole queue is shown as one batch: denials become a message and approvals become one
        // celebration.
        var batch = _pendingDecisions.ToList();
        _pendingDecisions.Clear();
        var now = _timeProvider.GetUtcNow().UtcDateTime;

        var denied = batch.Where(c => c.IsRejected).ToList();
        if (denied.Count > 0)
        {
            // Example: two denials give the plural message built with QuestFormat.Quests(2), and
            // an approval in the same batch still opens a celebration.
            InfoMessage = denied.Count == 1
                ? $"A parent didn't approve \"{denied[0].Title}\". See why under Recently denied."
                : $"A parent didn't approve {QuestFormat.Quests(denied.Count)}. See why under Recently denied.";
        }

        var earned = batch
            .Where(c => c.IsApproved)
            .Select(c => new ChildQuestRow(c, now))
            .ToList();
        if (earned.Count > 0)
            Celebration = new ApprovalCelebration(earned);

        // Every queued chore has a DecidedAt, so the batch maximum exists; the save is started
        // without waiting.
        _ = SaveWatermarkAsync(batch.Max(c => c.DecidedAt!.Value));
    }

    private async Task SaveWatermarkAsync(DateTime upTo)
    {
        // The watermark only moves forward; an equal or older time leaves it as it is.
        if (_celebratedUpTo is { } current && current >= upTo) return;
        // The in-memory value is set before saving, so later loads use it even if saving fails.
        _celebratedUpTo = upTo;

        if (string.IsNullOrEmpty(_childUserId)) return;
        try
        {
            await _localSettings.SaveSettingAsync(WatermarkKey(_childUserId), (long?)upTo.Ticks);
        }
        catch
        {
            // The in-memory watermark still holds; at worst the child sees the
            // celebration once more after a restart.
        }
    }

    /// <summary>
    /// One key per child, so each child's celebration progress is tracked on its own.
    /// </summary>
    internal static string WatermarkKey(string childUserId) => "quests_last_celebrated_" + childUserId;

    private void ApplyBalances(ChoreRewardChildGroup me)
    {
        GameTimeBalanceMinutes = me.GameTimeBalanceMinutes;
        ScreenTimeBalanceMinutes = me.ScreenTimeBalanceMinutes;
        GameTimeThisWeekMinutes = me.GameTimeThisWeekMinutes;
        ScreenTimeThisWeekMinutes = me.ScreenTimeThisWeekMinutes;
    }

    private void ApplyLevel(QuestProgressDTO? progress)
    {
        if (progress is null)
        {
            Level = null;
            return;
        }

        // Updates the existing summary in place so bindings keep the same object.
        if (Level is null)
            Level = new QuestLevelSummary(progress);
        else
            Level.Update(progress);
    }

    private void Rebuild()
    {
        var utcNow = _timeProvider.GetUtcNow().UtcDateTime;

        // Quests sort by creation, turn-ins by when they were handed in, and
        // denials by when they were decided.
        // Sync instead of ReplaceAll: a 30-second poll with nothing changed must
        // not rebuild the list, or the card under the cursor loses its tooltip
        // and focus.
        QuestListSync.SyncRows(ReadyQuests,
            _allChores.Where(c => c.IsAvailable).OrderByDescending(c => c.CreatedAt).ToList(),
            utcNow, (chore, now) => new ChildQuestRow(chore, now));

        QuestListSync.SyncRows(WaitingQuests,
            _allChores.Where(c => c.IsPendingApproval).OrderByDescending(c => c.CompletedAt ?? c.CreatedAt).ToList(),
            utcNow, (chore, now) => new ChildQuestRow(chore, now));

        // Denials older than seven days are left out, measured from DecidedAt to now.
        QuestListSync.SyncRows(DeniedQuests,
            _allChores
                .Where(c => c.IsRejected && c.DecidedAt is { } at && utcNow - at <= DeniedWindow)
                .OrderByDescending(c => c.DecidedAt!.Value)
                .ToList(),
            utcNow, (chore, now) => new ChildQuestRow(chore, now));

        // The derived values depend on the list counts, which the generated properties do not
        // track, so changes are raised by hand after each sync.
        OnPropertyChanged(nameof(HasReady));
        OnPropertyChanged(nameof(HasWaiting));
        OnPropertyChanged(nameof(HasDenied));
        OnPropertyChanged(nameof(ReadyEmptyTitle));
        OnPropertyChanged(nameof(ReadyEmptyText));
        OnPropertyChanged(nameof(Subtitle));
    }
}
