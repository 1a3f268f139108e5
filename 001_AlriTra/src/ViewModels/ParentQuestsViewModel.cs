using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers.Time;
using AlriTra.Helpers;
using AlriTra.Messages;
using AlriTra.Models;

namespace AlriTra.ViewModels;

/// <summary>
/// The parent's quest inbox: review the family's quest work (approve / deny the AI's
/// verdicts), see who's on what, and ship new quests.
/// </summary>
/// <remarks>
/// <para>
/// The view is a plain ScrollViewer, so this pulls ALL of the family's chores at once.
/// Each child is still read from their own named partition (<see cref="IQuestDataLoader"/>).
/// A store failure shows an error instead of an empty inbox.
/// </para>
/// <para>
/// Data access: snapshot-apply-on-main (the <see cref="IQuestDataLoader"/> fetch is read-only, so
/// token + snapshot + apply rehosts unchanged here). The composer
/// <see cref="QuestComposerViewModel"/> creates chores; this list picks them up on its next load.
/// </para>
/// </remarks>
public partial class ParentQuestsViewModel : ObservableObject, INavigationAware, IDisposable
{
    public const int HistoryPageSize = 6;

    private static readonly TimeSpan HistoryWindow = TimeSpan.FromDays(7);

    private readonly IQuestDataLoader _loader;
    private readonly IApprovalCommitQueue _approvalQueue;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly INavigationService _navigationService;
    private readonly TimeProvider _timeProvider;
    private readonly IUiDispatcher _uiDispatcher;
    private readonly ICurrentUserService _currentUserService;
    private readonly IMessenger _messenger;
    private readonly IQuestInboxCounter? _inboxCounter;

    private readonly List<ChoreRewardItem> _allChores = [];
    /// <summary>
    /// Rows are cached by chore id so per-row state, such as an open note, survives rebuilds.
    /// Entries for chores no longer pending are pruned on rebuild.
    /// </summary>
    private readonly Dictionary<string, ApprovalRowItem> _rows = new(StringComparer.Ordinal);
    /// <summary>
    /// Chore ids decided on this page whose commit is still queued. They are kept out of the queue
    /// and the pending counts until the fetch catches up or the commit fails.
    /// </summary>
    private readonly HashSet<string> _decidedHere = new(StringComparer.Ordinal);

    private string? _familyId;
    private IQuestDecisionHandle? _undoHandle;
    private ITimer? _undoToastTimer;
    private bool _isActive;
    private FamilyPolicyWeek? _week;
    private int _loadVersion;
    private bool _hasLoaded;

    public ParentQuestsViewModel(
        IQuestDataLoader loader,
        IApprovalCommitQueue approvalQueue,
        IChoreRewardsService choreRewardsService,
        INavigationService navigationService,
        TimeProvider timeProvider,
        IUiDispatcher uiDispatcher,
        ICurrentUserService currentUserService,
        IMessenger? messenger = null,
        IQuestInboxCounter? inboxCounter = null)
    {
        _inboxCounter = inboxCounter;
        _loader = loader;
        _approvalQueue = approvalQueue;
        _choreRewardsService = choreRewardsService;
        _navigationService = navigationService;
        _timeProvider = timeProvider;
        _uiDispatcher = uiDispatcher;
        _currentUserService = currentUserService;
        // Without an injected messenger, the process-wide weak-reference messenger is used.
        _messenger = messenger ?? WeakReferenceMessenger.Default;
        _currentUserService.InfoCleared += OnSessionCleared;
        _currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;
    }

    /// <summary>Busy, but nothing to render yet — show the full-page skeleton. A
    /// refresh never regresses to the skeleton once the page has content.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent), nameof(ShowApprovalsEmpty), nameof(ShowSkeleton))]
    private bool _isLoading;

    /// <summary>A leftover family whose Family tier has ended. The upgrade prompt takes
    /// the page and the quest surfaces are hidden — the family loses its controls, not
    /// its data — and reopens if the tier comes back.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent), nameof(ShowSkeleton))]
    private bool _showUpgrade;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isUndoVisible;

    [ObservableProperty]
    private string _undoText = string.Empty;

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    /// <summary>
    /// The full-page skeleton state: loading, and nothing loaded yet.
    /// </summary>
    public bool ShowSkeleton => IsLoading && !_hasLoaded;

    public bool ShowContent => !ShowUpgrade && !ShowSkeleton;
    public int PendingCount => Approvals.Count;
    public bool HasApprovals => Approvals.Count > 0;

    public bool ShowApprovalsEmpty => !HasApprovals && !ShowSkeleton;

    public bool HasActiveQuests => ActiveQuests.Count > 0;

    public bool HasHistory => History.Count > 0;

    public string Subtitle =>
        $"{PendingCount} waiting for you · {ActiveQuests.Count} active " +
        $"{(ActiveQuests.Count == 1 ? "quest" : "quests")} across {QuestFormat.Children(Children.Count)}";

    public string ActiveSummaryText => $"{ActiveQuests.Count} across the family";

    public ObservableCollection<ChildQuestSummary> Children { get; } = [];
    public ObservableCollection<ApprovalRowItem> Approvals { get; } = [];
    public ObservableCollection<ActiveQuestGroup> ActiveQuests { get; } = [];
    public ObservableCollection<QuestHistoryGroup> History { get; } = [];
    private readonly List<(string, ChoreRewardItem)> _historyItems = [];
    public int HistoryPage { get; private set; }
    /// <summary>
    /// Rounds up: 13 history items at 6 per page gives 3 pages, and 0 items gives 0 pages.
    /// </summary>
    public int HistoryPageCount => (_historyItems.Count + HistoryPageSize - 1) / HistoryPageSize;
    public bool ShowHistoryPager => HistoryPageCount > 1;
    public string HistoryPageText => $"{HistoryPage + 1} of {HistoryPageCount}";

    /// <summary>Task tracking the in-flight <see cref="LoadAsync"/>, so the view is easy to test.</summary>
    public Task LoadTask { get; private set; } = Task.CompletedTask;

    public void OnNavigatedTo(object parameter)
    {
        // Subscriptions are added once per visit. The flag keeps a repeated navigation from
        // registering twice.
        if (!_isActive)
        {
            _isActive = true;
            _messenger.Register<ParentQuestsViewModel, ChoreActionedMessage>(this, static (vm, m) => vm.OnChoreActioned(m.Value));
            _approvalQueue.Committed += OnDecisionCommitted;
        }

        // Refresh on every return to the inbox so a turn-in from the child's quest
        // list (or a chore added in the composer) shows up without relaunching.
        // LoadAsync won't tear down a populated page, so a revisit repaints quietly.
        LoadTask = _hasLoaded ? LoadCoreAsync(quiet: true) : LoadAsync();
    }

    public void OnNavigatedFrom()
    {
        if (_isActive)
        {
            _isActive = false;
            _messenger.Unregister<ChoreActionedMessage>(this);
            _approvalQueue.Committed -= OnDecisionCommitted;
        }

        // Hiding the toast first means no undo can act on decisions being flushed.
        HideUndo();

        // The undo window cannot outlive the page — a toast with nothing behind it
        // would just be a delayed decision.
        _approvalQueue.FlushAsync();
    }

    [RelayCommand]
    private Task RefreshAsync() => LoadAsync();

    /// <summary>Loads the whole family's quest data (older callers, e.g. the test-suite,
    /// await this without arguments).</summary>
    public Task LoadAsync() => LoadCoreAsync(quiet: false);

    /// <summary>
    /// Fetches on a worker thread and applies the snapshot on the caller's thread.
    /// <paramref name="quiet"/> switches off the loading spinner and error banner for the
    /// background refreshes that keep the page fresh as its chores age — a navigation
    /// revisit or an approval's reconcile.
    /// </summary>
    private async Task LoadCoreAsync(bool quiet)
    {
        // Each load takes a new version number. Any result, error or spinner change from an older
        // load is dropped once a newer load or a session reset has started.
        int token = BeginLoad();
        if (!quiet)
        {
            IsLoading = true;
            ErrorMessage = null;
        }
        try
        {
            QuestFamilySnapshot? snapshot = await _loader.LoadAsync();
            if (IsCurrent(token))
            {
                ApplySnapshot(snapshot);
            }
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            if (!quiet && IsCurrent(token))
            {
                ErrorMessage = "Could not load quests. Check your connection and try again.";
            }
        }
        finally
        {
            // Only the current load turns the spinner off. A superseded load must not hide the
            // spinner of the load that replaced it.
            if (!quiet && IsCurrent(token))
            {
                IsLoading = false;
            }
        }
    }

    private async Task RefreshChildAsync(string childUserId)
    {
        // A single-child reload merges into data that is already there. Before the first load,
        // behind the upgrade prompt, or with no family id, it falls back to a full quiet load.
        if (!CanLightReload())
        {
            await LoadCoreAsync(quiet: true);
            return;
        }

        int token = BeginLoad();
        bool partialLoadFailed = false;
        try
        {
            string? name = Children.FirstOrDefault(c => c.UserId == childUserId)?.Name;
            // The child's display name is the cached card name, or the user id when the child is
            // not among the current cards.
            ChoreRewardChildGroup child = await _loader.LoadChildAsync(_familyId!, childUserId, name ?? childUserId);
            if (IsCurrent(token)) MergeChildData(child);
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            partialLoadFailed = true;
        }
        // If the partial read fails, a full quiet load follows, but only when no newer load has
        // started in the meantime.
        if (partialLoadFailed && IsCurrent(token))
        {
            await LoadCoreAsync(quiet: true);
        }
    }

    private int BeginLoad() => Interlocked.Increment(ref _loadVersion);

    private bool IsCurrent(int token) => token == Volatile.Read(ref _loadVersion);

    private bool CanLightReload() =>
        _hasLoaded && !ShowUpgrade && !string.IsNullOrEmpty(_familyId);

    private void ApplySnapshot(QuestFamilySnapshot? snapshot)
    {
        // A null snapshot clears the page but leaves the page marked as never loaded, so the
        // skeleton can show again and no count is reported.
        if (snapshot is null)
        {
            // No family, no children — nothing to show.
            ClearAll();
            return;
        }
        // Set before the skeleton notification, so the skeleton turns off from the first applied
        // snapshot.
        _hasLoaded = true;
        OnPropertyChanged(nameof(ShowSkeleton));
        ErrorMessage = null;
        _familyId = snapshot.FamilyId;
        _week = snapshot.Week;
        ShowUpgrade = snapshot.ShowUpgrade;
        _allChores.Clear();
        _allChores.AddRange(snapshot.Children.SelectMany(static c => c.Chores));
        // Our own decision is no longer in flight once it has landed in the fetch.
        _decidedHere.RemoveWhere(id => !_approvalQueue.IsQueued(id));

        SyncChildren(snapshot.ChildCards);
        RebuildAll();
    }

    private void SyncChildren(IReadOnlyList<FamilyMemberCard> cards)
    {
        // Existing summaries are reused by user id and only get the new card, so bound items keep
        // their identity and counters instead of being recreated.
        Dictionary<string, ChildQuestSummary> existing = Children.ToDictionary(c => c.UserId, StringComparer.Ordinal);
        List<ChildQuestSummary> next = cards
            .Select(card =>
            {
                if (existing.TryGetValue(card.UserId, out ChildQuestSummary? child))
                {
                    child.Card = card;
                    return child;
                }
                return new ChildQuestSummary { Card = card };
            })
            .ToList();
        CollectionSync.SyncById(Children, next, static c => c.UserId);
    }

    private void MergeChildData(ChoreRewardChildGroup child)
    {
        // Only this child's chores are replaced; every other child's chores stay as the last fetch
        // left them.
        _allChores.RemoveAll(c => c.ChildUserId == child.UserId);
        _allChores.AddRange(child.Chores);
        // The same pruning as after a full load, so a landed decision stops hiding its chore.
        _decidedHere.RemoveWhere(id => !_approvalQueue.IsQueued(id));
        RebuildAll();
    }

    // --- commands ----------------------------------------------------------

    [RelayCommand]
    private void Approve(ApprovalRowItem? row) => Decide(row is null ? [] : [row], approve: true);

    [RelayCommand]
    private void Deny(ApprovalRowItem? row) => Decide(row is null ? [] : [row], approve: false);

    [RelayCommand]
    private void ApproveAll() => Decide([.. Approvals], approve: true);

    [RelayCommand]
    private void ToggleNote(ApprovalRowItem? row)
    {
        if (row is not null)
        {
            row.IsNoteOpen = !row.IsNoteOpen;
        }
    }

    /// <summary>
    /// Records a handful of verdicts with one shared undo.
    /// </summary>
    /// <remarks>
    /// The row leaves the queue the instant the parent decides — an approval "sent" is the
    /// toast plus the queue draining, and nothing further. The commit runs on the shared
    /// queue: a short, cancellable window before the request fires, then a few at a time.
    /// </remarks>
    private void Decide(IReadOnlyList<ApprovalRowItem> rows, bool approve)
    {
        // Only rows still shown and not already decided here go through, so a double click or an
        // Approve All racing a single Approve cannot enqueue the same chore twice. An empty
        // result, or no family yet, does nothing.
        rows = rows.Where(r => Approvals.Contains(r) && !_decidedHere.Contains(r.Id)).ToList();
        if (rows.Count == 0 || string.IsNullOrEmpty(_familyId))
        {
            return;
        }

        IReadOnlyList<QuestDecision> decisions = rows
            .Select(r => new QuestDecision(r.Id, r.Chore.ChildUserId, _familyId, r.Title, approve, r.NoteText))
            .ToList();
        IQuestDecisionHandle handle = _approvalQueue.Enqueue(decisions);

        foreach (ApprovalRowItem row in rows)
        {
            _decidedHere.Add(row.Id);
            // Held for the toast: the real "Approved"/"Denied" chip is a later rebuild
            // once the request has actually landed.
            row.Outcome = approve ? ApprovalOutcome.Approved : ApprovalOutcome.Denied;
            Approvals.Remove(row);
            row.IsNoteOpen = false;
        }

        // Badges and counters follow the decision at once so the child reads the change
        // now, not after the window; the undo restores both in one call.
        RebuildChildSummaries();
        NotifyInboxChanged();

        string verb = approve ? "Approved" : "Denied";
        ShowUndo(handle, rows.Count == 1 ? $"{verb} \"{rows[0].Title}\"" : $"{verb} {QuestFormat.Quests(rows.Count)}");
    }

    private void ShowUndo(IQuestDecisionHandle handle, string text)
    {
        // Only one undo toast exists at a time. A new decision replaces the earlier toast and its
        // timer.
        _undoToastTimer?.Dispose();
        _undoHandle = handle;
        UndoText = text;
        IsUndoVisible = true;
        // One-shot timer that hides the toast after the queue's undo window. The callback goes
        // through the UI dispatcher because it fires off the UI thread.
        _undoToastTimer = _timeProvider.CreateTimer(
            _ => _uiDispatcher.Run(() =>
            {
                // An old timer that fires late leaves a newer toast alone; only the toast it was
                // created for is hidden.
                if (_undoHandle == handle)
                {
                    HideUndo();
                }
            }),
            null,
            _approvalQueue.UndoWindow,
            Timeout.InfiniteTimeSpan);
    }

    private void HideUndo()
    {
        _undoToastTimer?.Dispose();
        _undoToastTimer = null;
        _undoHandle = null;
        IsUndoVisible = false;
    }

    [RelayCommand]
    private void Undo()
    {
        // Captured first, because HideUndo clears the field.
        IQuestDecisionHandle? handle = _undoHandle;
        HideUndo();
        // A failed TryUndo means the decision has already committed or is committing, so the rows
        // stay removed.
        if (handle is null || !handle.TryUndo())
        {
            // Already committed (or committing) — leave everything as it is.
            return;
        }

        // Put the rows back exactly as they were.
        foreach (QuestDecision decision in handle.Decisions)
        {
            _decidedHere.Remove(decision.ChoreId);
        }

        // Rows come back through a rebuild from the chores, which now pass the decided-here filter
        // again.
        RebuildApprovals();
        RebuildChildSummaries();
        NotifyInboxChanged();
    }

    [RelayCommand]
    private void OpenChild(ChildQuestSummary? child)
    {
        if (child is not null)
        {
            _navigationService.NavigateTo(typeof(ChildQuestProgressViewModel).FullName!, child.Card);
        }
    }

    /// <summary>Opens the composer fresh.</summary>
    [RelayCommand]
    private void NewQuest() =>
        _navigationService.NavigateTo(typeof(QuestComposerViewModel).FullName!);

    /// <summary>Re-fills the composer from an active quest, so its shared reward and
    /// photo requirement can be changed with one save.</summary>
    [RelayCommand]
    private void EditQuest(ActiveQuestGroup? group)
    {
        if (group is not null)
        {
            _navigationService.NavigateTo(
                typeof(QuestComposerViewModel).FullName!,
                new QuestEditRequest(group.Chores));
        }
    }

    [RelayCommand]
    private void OpenSubscriptionPage()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "https://vendor.example/Home/Subscriptions",
                UseShellExecute = true
            });
        }
        catch
        {
            // Failed to open browser
        }
    }

    /// <summary>
    /// Removes a quest — its chores and their proofs — then reloads, so the parent sees
    /// it go. A store failure names the children it could not be removed for; an offline
    /// write is queued for sync.
    /// </summary>
    public async Task DeleteGroupAsync(ActiveQuestGroup group)
    {
        if (string.IsNullOrEmpty(_familyId)) return;
        ErrorMessage = null;

        List<string> failed = [];
        bool queuedOffline = false;
        foreach (ChoreRewardItem chore in group.Chores)
        {
            try
            {
                await _choreRewardsService.DeleteChoreAsync(chore.ChildUserId, chore.Id, _familyId);
            }
            catch (OfflineRequestQueuedException) { queuedOffline = true; }
            catch { failed.Add(chore.ChildName); }
        }

        // After the first load this refresh is quiet, so the error set below is not cleared by the
        // load.
        await LoadCoreAsync(quiet: _hasLoaded);

        if (failed.Count > 0)
        {
            ErrorMessage =
                $"Could not remove \"{group.Title}\" for {QuestFormat.JoinNames(failed)}. It may already be turned in.";
        }
        else if (queuedOffline)
        {
            ErrorMessage = "Action queued offline. It will sync when you're back online.";
        }
    }

    /// <summary>Applies a decision made elsewhere to the local chores: the row leaves the
    /// queue and the chore moves to the history.</summary>
    private void OnChoreActioned(ChoreActionedMessage.Payload payload)
    {
        ChoreRewardItem? chore = _allChores.FirstOrDefault(c => c.Id == payload.ChoreId);
        if (chore is null) return;

        DateTime now = _timeProvider.GetUtcNow().UtcDateTime;
        // The local chore is updated in place with the current time, so the history shows the move
        // before the next fetch.
        if (payload.IsApproved) { chore.Status = "Approved"; chore.ApprovedAt = now; }
        else { chore.Status = "Rejected"; chore.RejectedAt = now; }

        _decidedHere.Remove(chore.Id);
        // The cached row is dropped along with the visible one, so a later rebuild does not reuse
        // it.
        if (_rows.Remove(chore.Id, out ApprovalRowItem? row)) Approvals.Remove(row);
        RebuildChildSummaries();
        RebuildHistory();
        NotifyInboxChanged();
    }

    private void OnDecisionCommitted(object? sender, QuestDecisionCommittedEventArgs e)
    {
        // Only failed commits for decisions made on this page are handled here. Marking the event
        // handled claims the failure for this page.
        if (e.Succeeded || !_decidedHere.Contains(e.Decision.ChoreId))
        {
            return;
        }

        e.Handled = true;
        _decidedHere.Remove(e.Decision.ChoreId);
        // The decision did not land: re-read the child's chores quietly so the row
        // comes back, then show the error.
        string verb = e.Decision.IsApproved ? "approve" : "deny";
        // Stored in LoadTask so the reload and its error report can be awaited.
        LoadTask = ReloadThenReportAsync(
            $"Could not {verb} \"{e.Decision.Title}\". Try again.", e.Decision.ChildUserId);
    }

    private async Task ReloadThenReportAsync(string message, string childUserId)
    {
        // The inbox should not lie about a failed commit, so re-read the truth and then report.
        await RefreshChildAsync(childUserId);
        // Set after the reload, because the quiet reload would otherwise leave the restored row
        // and a stale banner out of step.
        ErrorMessage = message;
    }

    /// <summary>Sign-out: drop everything the previous session loaded.</summary>
    private void OnSessionCleared() =>
        _uiDispatcher.Run(ResetForNewSession);

    /// <summary>Account switch or signout: never paint family quest rows from the previous family.</summary>
    private void OnActiveFamilyChanged() =>
        _uiDispatcher.Run(() =>
        {
            ResetForNewSession();
            // Reload straight away only while the page is shown. Otherwise the next navigation
            // loads it.
            if (_isActive)
            {
                LoadTask = LoadAsync();
            }
        });

    private void ResetForNewSession()
    {
        // Bumping the version makes any in-flight load's result stale, so data from the previous
        // family is never applied.
        BeginLoad(); // invalidates any load still in flight
        _hasLoaded = false;
        _familyId = null;
        _week = null;
        _decidedHere.Clear();
        ShowUpgrade = false;
        ErrorMessage = null;
        HideUndo();
        ClearAll();
        OnPropertyChanged(nameof(ShowSkeleton));
        OnPropertyChanged(nameof(ShowContent));
        OnPropertyChanged(nameof(ShowApprovalsEmpty));
    }

    public void Dispose()
    {
        _currentUserService.InfoCleared -= OnSessionCleared;
        _currentUserService.ActiveFamilyChanged -= OnActiveFamilyChanged;
    }

    // --- rebuilding the view models ----------------------------------------

    private void ClearAll()
    {
        _allChores.Clear();
        _rows.Clear();
        Children.Clear();
        Approvals.Clear();
        ActiveQuests.Clear();
        _historyItems.Clear();
        HistoryPage = 0;
        ShowHistoryPage();
        // The count only reaches the chip once a load has succeeded.
        NotifyInboxChanged();
    }

    private void RebuildAll()
    {
        RebuildApprovals();
        RebuildChildSummaries();
        RebuildActiveQuests();
        RebuildHistory();
        NotifyInboxChanged();
    }

    private void RebuildApprovals()
    {
        var nowUtc = _timeProvider.GetUtcNow().UtcDateTime;
        ApprovalRows.Prune(_rows, _allChores.Where(c => c.IsPendingApproval));
        List<ApprovalRowItem> rendered = ApprovalRows.Build(
            _rows,
            _allChores.Where(c => c.IsPendingApproval && !_decidedHere.Contains(c.Id)),
            nowUtc);

        CollectionSync.SyncById(Approvals, rendered, static r => r.Id);
    }

    private void RebuildChildSummaries()
    {
        foreach (ChildQuestSummary child in Children)
        {
            List<ChoreRewardItem> theirs = _allChores.Where(c => c.ChildUserId == child.UserId).ToList();
            // This-week totals count approvals inside the family's policy week. With no week
            // loaded, nothing counts.
            List<ChoreRewardItem> approved = theirs.Where(c => c.IsApproved && (_week?.Contains(c.ApprovedAt) ?? false)).ToList();

            // Decisions still in the undo window are already left out of the pending badge.
            child.PendingCount = theirs.Count(c => c.IsPendingApproval && !_decidedHere.Contains(c.Id));
            child.OpenCount = theirs.Count(c => c.IsAvailable || c.IsPendingApproval);
            child.ApprovedThisWeek = approved.Count;
            child.EarnedMinutesThisWeek = approved.Sum(c => c.RewardMinutes);
        }
    }

    private void RebuildActiveQuests()
    {
        // Active groups are rebuilt from scratch on every rebuild rather than synced.
        ActiveQuests.Clear();
        foreach (IReadOnlyList<ChoreRewardItem> group in QuestGrouping.Group(_allChores.Where(c => c.IsAvailable)))
        {
            ActiveQuests.Add(new ActiveQuestGroup(group));
        }
    }

    private void RebuildHistory()
    {
        var nowUtc = _timeProvider.GetUtcNow().UtcDateTime;
        DateTime today = UtcDateTimeDisplay.ToLocal(nowUtc).Date;
        _historyItems.Clear();
        foreach (ChoreRewardItem decided in _allChores
            .Where(c => (c.IsApproved || c.IsRejected) && c.DecidedAt is not null && nowUtc - c.DecidedAt.Value <= HistoryWindow)
            .OrderByDescending(c => c.DecidedAt))
        {
            DateTime decidedDate = UtcDateTimeDisplay.ToLocal(decided.DecidedAt!.Value).Date;
            // Dates are compared in local time: the local day is TODAY, the one before is
            // YESTERDAY, and older days use a short date label.
            string label = decidedDate == today
                ? "TODAY"
                : decidedDate == today.AddDays(-1)
                    ? "YESTERDAY"
                    : decidedDate.ToString("ddd d MMM").ToUpperInvariant();
            _historyItems.Add((label, decided));
        }
        // Keeps the current page in range when the history shrinks. For example, page index 2 with
        // only 6 items left becomes page 0. With no items it stays at 0.
        HistoryPage = Math.Min(HistoryPage, Math.Max(0, HistoryPageCount - 1));
        ShowHistoryPage();
    }

    private void ShowHistoryPage()
    {
        History.Clear();
        // Grouping runs within the page slice, so one day's label can appear at the bottom of one
        // page and again at the top of the next.
        foreach (var page in _historyItems.Skip(HistoryPage * HistoryPageSize).Take(HistoryPageSize).GroupBy(item => item.Item1))
        {
            History.Add(new QuestHistoryGroup(page.Key, page.Select(item => new QuestHistoryRow(item.Item2)).ToList()));
        }
        OnPropertyChanged(nameof(HasHistory));
        OnPropertyChanged(nameof(HistoryPageCount));
        OnPropertyChanged(nameof(ShowHistoryPager));
        OnPropertyChanged(nameof(HistoryPageText));
        PreviousHistoryPageCommand.NotifyCanExecuteChanged();
        NextHistoryPageCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanGoToPreviousHistoryPage))]
    private void PreviousHistoryPage()
    {
        HistoryPage--;
        ShowHistoryPage();
    }

    [RelayCommand(CanExecute = nameof(CanGoToNextHistoryPage))]
    private void NextHistoryPage()
    {
        HistoryPage++;
        ShowHistoryPage();
    }

    private bool CanGoToPreviousHistoryPage() => HistoryPage > 0;

    private bool CanGoToNextHistoryPage() => HistoryPage < HistoryPageCount - 1;

    /// <summary>Recomputes and publishes everything derived from <see cref="PendingCount"/>
    /// and the quest lists.</summary>
    /// <remarks>
    /// The count is reported to the inbox counter only once a load has succeeded: before
    /// that it is zero because nothing has been read, not because the inbox is empty.
    /// </remarks>
    private void NotifyInboxChanged()
    {
        OnPropertyChanged(nameof(PendingCount));
        OnPropertyChanged(nameof(HasApprovals));
        OnPropertyChanged(nameof(ShowApprovalsEmpty));
        OnPropertyChanged(nameof(HasActiveQuests));
        OnPropertyChanged(nameof(HasHistory));
        OnPropertyChanged(nameof(Subtitle));
        OnPropertyChanged(nameof(ActiveSummaryText));

        // Before the first successful load the count would read zero from no data, so it is not
        // reported.
        if (_hasLoaded)
        {
            _inboxCounter?.Report(PendingCount);
        }
    }
}
