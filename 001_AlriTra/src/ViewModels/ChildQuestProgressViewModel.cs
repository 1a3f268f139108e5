using System.Collections.ObjectModel;
using System.Diagnostics;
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
/// One child's quest progress page. It has a header (name, initial avatar and level chip), then:
///
///   - Stats - turned in / approved this week with earned minutes, total turned in / approved with
///     earned minutes, and the average wait between turn-in and approval.
///   - A seven-day bar chart of turn-ins for the current policy week.
///   - Awaiting your decision - per-row Approve / Deny, with an optional note per row.
///   - Activity - the most recent chore events.
///   - The child's time bank (Bank).
///
/// Decisions are queued on IApprovalCommitQueue: Approve/Deny filters the row out of Approvals at once
/// and shows an undo toast for the queue's UndoWindow. A failed commit reloads quietly and reports an error.
/// </summary>
/// <remarks>
/// When the same child has already been loaded and the policy day hasn't rolled over, a revisit tries the
/// light child-only load first (_loadedChildIds is set only on a successful load), so switching back and
/// forth doesn't flash skeletons.
/// </remarks>
public partial class ChildQuestProgressViewModel : ObservableObject, INavigationAware
{
    /// <summary>Recent-activity cap.</summary>
    private const int ActivityRows = 10;

    /// <summary>Mon-first single-letter labels for the seven-day bar chart, indexed from the policy week's start.</summary>
    private static readonly string[] DayLabels = ["M", "T", "W", "T", "F", "S", "S"];

    private readonly IQuestDataLoader _loader;
    private readonly IApprovalCommitQueue _approvalQueue;
    private readonly TimeProvider _timeProvider;
    private readonly IUiDispatcher _uiDispatcher;
    private readonly IMessenger _messenger;

    // Captured from the last full load so a revisit can take the light child-only load.
    private string? _familyId;
    private FamilyPolicyDay? _policyDay;

    /// <summary>
    /// The queue entry behind the toast currently on screen - null while none is. The timer only hides
    /// the toast if this is still the handle it was created for.
    /// </summary>
    private IQuestDecisionHandle? _undoHandle;
    private ITimer? _undoToastTimer;

    /// <summary>Whether this viewmodel is currently subscribed to the messenger and the approval queue.</summary>
    private bool _isActive;

    /// <summary>This child's chores from the last load.</summary>
    private readonly List<ChoreRewardItem> _chores = [];

    /// <summary>Children whose load completed successfully.</summary>
    private readonly HashSet<string> _loadedChildIds = new(StringComparer.Ordinal);

    /// <summary>This child's "this week" / "total" / "wait" tallies, recomputed after each load. Display-only.</summary>
    [ObservableProperty] public partial int TurnedInThisWeek { get; set; }
    [ObservableProperty] public partial int ApprovedThisWeek { get; set; }
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(EarnedThisWeekText))] public partial int EarnedMinutesThisWeek { get; set; }
    [ObservableProperty] public partial int TurnedInTotal { get; set; }
    [ObservableProperty] public partial int ApprovedTotal { get; set; }
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(AverageWaitText))] public partial TimeSpan? AverageWait { get; set; }
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(EarnedTotalText))] public partial int EarnedMinutesTotal { get; set; }

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(ChildName), nameof(Initial), nameof(ShowSkeleton))] public partial FamilyMemberCard? MemberCard { get; set; }

    /// <summary>Tier/level progress for MemberCard's child - null when the load carried none. Drives the header chip's visibility.</summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasLevel))] public partial QuestLevelSummary? Level { get; set; }

    /// <summary>True while a non-quiet first load for this child is in flight.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent))]
    [NotifyPropertyChangedFor(nameof(ShowSkeleton))]
    public partial bool IsLoading { get; set; }

    /// <summary>Taken from the loaded family snapshot: the page shows the upgrade card instead of its content.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent))]
    [NotifyPropertyChangedFor(nameof(ShowSkeleton))]
    public partial bool ShowUpgrade { get; set; }

    /// <summary>Load failure or a failed decision commit.</summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasError))] public partial string? ErrorMessage { get; set; }

    public ObservableCollection<FamilyMemberCard> FamilyMembers { get; } = [];
    public ObservableCollection<QuestDayBar> DayBars { get; } = [];
    /// <summary>The pending-decision queue.</summary>
    public ObservableCollection<ApprovalRowItem> Approvals { get; } = [];
    public ObservableCollection<QuestActivityRow> Activity { get; } = [];

    /// <summary>Text of the "undo?" strip while an Approved/Denied undo window is open.</summary>
    [ObservableProperty] public partial string UndoText { get; set; } = string.Empty;

    [ObservableProperty] public partial bool IsUndoVisible { get; set; }

    public ChildQuestProgressViewModel(
        IQuestDataLoader loader,
        IApprovalCommitQueue approvalQueue,
        ITimeBankService timeBankService,
        INavigationService navigationService,
        TimeProvider timeProvider,
        IUiDispatcher uiDispatcher,
        IMessenger? messenger = null)
    {
        _loader = loader;
        _approvalQueue = approvalQueue;
        NavigationService = navigationService;
        _timeProvider = timeProvider;
        _uiDispatcher = uiDispatcher;
        // When no messenger is injected, the weak-reference default is used.
        _messenger = messenger ?? WeakReferenceMessenger.Default;
        Bank = new TimeBankTools(timeBankService);
    }

    public INavigationService NavigationService { get; }

    /// <summary>The time-bank actions for the selected child.</summary>
    public TimeBankTools Bank { get; }


    public string ChildName => MemberCard?.Name ?? string.Empty;
    public string Initial => QuestFormat.Initial(MemberCard?.Name);

    /// <summary>Always false on this page.</summary>
    public bool IsChildMode => false;

    public bool HasLevel => Level is not null;
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    /// <summary>True only while this child's first load is in flight - a revisit of an already loaded
    /// child shows its content at once, never a skeleton flash.</summary>
    public bool ShowSkeleton =>
        IsLoading && MemberCard is not null && !_loadedChildIds.Contains(MemberCard.UserId);

    /// <summary>Mutually exclusive with the upgrade card and the skeleton.</summary>
    public bool ShowContent => !ShowUpgrade && !ShowSkeleton;

    public string EarnedThisWeekText => QuestFormat.Duration(EarnedMinutesThisWeek);
    public string EarnedTotalText => QuestFormat.Duration(EarnedMinutesTotal);
    public string AverageWaitText => QuestFormat.Wait(AverageWait);

    public int PendingCount => Approvals.Count;
    public bool HasApprovals => Approvals.Count > 0;
    /// <summary>The latest load started by navigation or a refresh - awaitable by tests.</summary>
    public Task? LoadTask { get; private set; }
    public bool HasActivity => Activity.Count > 0;

    public void OnNavigatedTo(object parameter)
    {
        if (parameter is FamilyMemberCard child)
        {
            MemberCard = child;
        }

        // The guard prevents registering twice when OnNavigatedTo runs again without an
        // OnNavigatedFrom in between. A second Committed subscription would handle each failure
        // twice.
        if (!_isActive)
        {
            _isActive = true;
            _messenger.Register<ChildQuestProgressViewModel, ChoreActionedMessage>(this, static (vm, m) => vm.OnChoreActioned(m.Value));
            _approvalQueue.Committed += OnDecisionCommitted;
        }

        LoadTask = LoadCoreAsync(quiet: false);
    }

    public void OnNavigatedFrom()
    {
        if (_isActive)
        {
            _isActive = false;
            _messenger.Unregister<ChoreActionedMessage>(this);
            _approvalQueue.Committed -= OnDecisionCommitted;
        }

        // Hiding the toast disposes its timer, so no callback runs after leaving the page.
        HideUndo();
        // Leaving with decisions still queued: fire-and-forget, never await new work in teardown.
        _ = _approvalQueue.FlushAsync();
    }

    public Task LoadAsync() => LoadCoreAsync(quiet: false);

    private async Task LoadCoreAsync(bool quiet)
    {
        if (MemberCard is null)
        {
            return;
        }

        // A child already loaded once shows their rows at once and refreshes without the skeleton.
        var firstLoadForChild = !_loadedChildIds.Contains(MemberCard.UserId);
        // A quiet load, or a revisit of a child already loaded, never raises IsLoading. This keeps
        // the skeleton from flashing.
        if (!quiet && firstLoadForChild)
        {
            IsLoading = true;
        }
        ErrorMessage = null;

        try
        {
            // Light reload: the family and the policy day are known and the day hasn't rolled over -
            // fetch this child's chore list only, and fall back to the full load below on any failure.
            if (CanLightReload())
            {
                // A non-quiet load takes the light path only once some child has loaded
                // successfully. Otherwise it goes to the full load, which also refreshes the
                // family list and the upgrade flag.
                if (quiet || _loadedChildIds.Count > 0)
                {
                    try
                    {
                        await ApplyChildFromLightLoadAsync();
                        return;
                    }
                    catch (Exception ex) when (ex is not OfflineRequestQueuedException)
                    {
                        // Fall through to the full load below.
                    }
                }
            }

            string loadingUserId = MemberCard.UserId;
            QuestFamilySnapshot? snapshot = await _loader.LoadAsync(loadingUserId);
            // The page moved on to another child while this load was in flight; its result is discarded.
            if (MemberCard?.UserId != loadingUserId)
            {
                return;
            }

            // A null snapshot returns without clearing anything. The cached family, policy day and
            // rows stay as they were.
            if (snapshot is null)
            {
                // Leave whatever is on screen as-is.
                return;
            }

            // These fields are cached for CanLightReload so a later revisit can skip the full
            // load.
            _familyId = snapshot.FamilyId;
            _policyDay = snapshot.PolicyDay;

            ShowUpgrade = snapshot.ShowUpgrade;
            FamilyMembers.Clear();
            foreach (var card in snapshot.ChildCards)
            {
                FamilyMembers.Add(card);
            }

            var childSnapshot = snapshot.Children.FirstOrDefault(c => c.UserId == MemberCard.UserId);
            _chores.Clear();
            // If the child is missing from the snapshot, the chore list stays empty while Bank and
            // Level keep their previous values.
            if (childSnapshot is not null)
            {
                _chores.AddRange(childSnapshot.Chores);

                Bank.Attach(snapshot.FamilyId, childSnapshot);
                ApplyLevel(childSnapshot.Progress);
            }

            // Drop "decided here" markers whose decisions are no longer queued.
            _decidedHere.RemoveWhere(id => !_approvalQueue.IsQueued(id));

            BuildStats(snapshot.PolicyDay);
            RebuildApprovals();
            RebuildActivity();
            MarkChildLoaded();
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            // Surfaced for a visible load, or for a quiet load of a child that has nothing shown yet.
            if (!quiet || firstLoadForChild)
            {
                ErrorMessage = "Could not load quests. Check your connection and try again.";
            }
        }
        finally
        {
            // This mirrors the condition that set IsLoading, so a load that never raised the flag
            // does not lower it.
            if (!quiet && firstLoadForChild)
            {
                IsLoading = false;
            }
        }
    }

    /// <summary>
    /// Whether the family and the policy day from an earlier full load are in place for MemberCard's child
    /// and the policy day hasn't rolled over since, letting LoadCoreAsync try the child-only load.
    /// </summary>
    private bool CanLightReload()
        => !string.IsNullOrEmpty(_familyId)
        && MemberCard is not null
        && _policyDay is not null
        && _policyDay.Clock.GetDay(_timeProvider.GetUtcNow().UtcDateTime) == _policyDay.Date;

    /// <summary>The light load's child-only step - a throw leaves the caller to run the full load.</summary>
    private async Task ApplyChildFromLightLoadAsync()
    {
        // _familyId and MemberCard are non-null here because CanLightReload checked both before
        // this call.
        FamilyMemberCard card = MemberCard!;
        var child = await _loader.LoadChildAsync(_familyId!, card.UserId, card.Name);
        // The page moved on to another child while this load was in flight; its result is discarded.
        if (MemberCard?.UserId != card.UserId)
        {
            return;
        }

        _chores.Clear();
        _chores.AddRange(child.Chores);

        Bank.Attach(_familyId!, child);
        ApplyLevel(child.Progress);

        // Drop "decided here" markers whose decisions are no longer queued.
        _decidedHere.RemoveWhere(id => !_approvalQueue.IsQueued(id));

        // The policy day is always set on this path. The check only satisfies nullability.
        if (_policyDay is not null)
        {
            BuildStats(_policyDay);
        }

        RebuildApprovals();
        RebuildActivity();
        MarkChildLoaded();
    }

    /// <summary>
    /// Records that this child's load resolved successfully and notifies ShowSkeleton on the transition.
    /// </summary>
    private void MarkChildLoaded()
    {
        // Returning early when the child is already recorded keeps the notification limited to the
        // first successful load.
        if (MemberCard is null || _loadedChildIds.Contains(MemberCard.UserId))
        {
            return;
        }

        _loadedChildIds.Add(MemberCard.UserId);
        // ShowSkeleton depends on _loadedChildIds, which is not an observable property, so its
        // change is raised by hand.
        OnPropertyChanged(nameof(ShowSkeleton));
    }

    [RelayCommand]
    private void BackToQuests()
    {
        // Back to the quests list, handing over this child's user id.
        NavigationService.NavigateTo(typeof(ParentQuestsViewModel).FullName!, MemberCard?.UserId);
    }

    [RelayCommand]
    private void NewQuest() => NavigationService.NavigateTo(typeof(QuestComposerViewModel).FullName!, MemberCard);

    [RelayCommand]
    private void Approve(ApprovalRowItem? row) => Decide(row, approve: true);

    [RelayCommand]
    private void Deny(ApprovalRowItem? row) => Decide(row, approve: false);

    [RelayCommand]
    private void ToggleNote(ApprovalRowItem? row)
    {
        if (row is not null)
        {
            row.IsNoteOpen = !row.IsNoteOpen;
        }
    }

    [RelayCommand]
    private void Undo()
    {
        // The handle is captured before HideUndo clears it. Otherwise the undo would have nothing
        // to act on.
        IQuestDecisionHandle? toUndo = _undoHandle;
        HideUndo();
        // A decision that already left the queue is too late - quietly, no error.
        if (toUndo is null || !toUndo.TryUndo())
        {
            return;
        }

        foreach (QuestDecision decision in toUndo.Decisions)
        {
            // The chore leaves _decidedHere only after TryUndo succeeds, so a rebuild can bring
            // its row back into Approvals.
            _decidedHere.Remove(decision.ChoreId);
        }

        RebuildApprovals();
    }

    /// <summary>Opens the subscription page in the default browser.</summary>
    [RelayCommand]
    private void OpenSubscriptionPage()
    {
        // Any failure to launch the browser is swallowed, and the command does nothing visible.
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://portal.example/Home/Subscriptions",
                UseShellExecute = true
            });
        }
        catch
        {
        }
    }

    /// <summary>Chores decided on this page whose commit is still in flight.</summary>
    private readonly HashSet<string> _decidedHere = new(StringComparer.Ordinal);

    /// <summary>
    /// The rows' UI projections - one instance per chore, so row identity survives the rebuilds.
    /// Entries leave with the chore's pending state.
    /// </summary>
    private readonly Dictionary<string, ApprovalRowItem> _rows = new(StringComparer.Ordinal);

    /// <summary>
    /// Rebuilds the pending approvals from the loaded chores, leaving out the ones decided here.
    /// </summary>
    private void RebuildApprovals()
    {
        var now = _timeProvider.GetUtcNow().UtcDateTime;
        // Pruning uses every pending chore, including ones decided here, so a row keeps its
        // instance, note and outcome while its undo window is open. It is dropped only once the
        // chore stops being pending.
        ApprovalRows.Prune(_rows, _chores.Where(c => c.IsPendingApproval));

        List<ApprovalRowItem> pending = ApprovalRows.Build(
            _rows, _chores.Where(c => c.IsPendingApproval && !_decidedHere.Contains(c.Id)), now);

        // Syncing by id instead of clearing keeps row instances, and any open note editors, stable
        // across rebuilds.
        CollectionSync.SyncById(Approvals, pending, r => r.Id);

        OnPropertyChanged(nameof(PendingCount));
        OnPropertyChanged(nameof(HasApprovals));
    }

    /// <summary>
    /// Activity: every chore's lifecycle timestamps, newest first, capped at ActivityRows.
    /// </summary>
    private void RebuildActivity()
    {
        var now = _timeProvider.GetUtcNow().UtcDateTime;
        var rows = new List<QuestActivityRow>();
        foreach (ChoreRewardItem chore in _chores)
        {
            if (chore.CompletedAt is { } completed)
            {
                rows.Add(new QuestActivityRow(chore.Title, "Turned in", completed, now));
            }

            if (chore.IsApproved && chore.ApprovedAt is { } approved)
            {
                rows.Add(new QuestActivityRow(chore.Title, "Approved", approved, now));
            }

            if (chore.IsRejected && chore.RejectedAt is { } rejected)
            {
                rows.Add(new QuestActivityRow(chore.Title, "Denied", rejected, now));
            }
        }

        Activity.Clear();
        foreach (QuestActivityRow row in rows.OrderByDescending(e => e.At).Take(ActivityRows))
        {
            Activity.Add(row);
        }
        
        OnPropertyChanged(nameof(HasActivity));
    }

    private void Decide(ApprovalRowItem? row, bool approve)
    {
        // Rejects a null row, a missing family, a row no longer listed or a chore already decided
        // here. A double click therefore never enqueues two decisions for the same chore.
        if (row is null || string.IsNullOrEmpty(_familyId) || !Approvals.Contains(row) || _decidedHere.Contains(row.Id))
        {
            return;
        }

        var decision = new QuestDecision(
            row.Id, row.Chore.ChildUserId, _familyId, row.Title, approve, row.NoteText);
        IQuestDecisionHandle handle = _approvalQueue.Enqueue([decision]);
        // Marking the chore as decided here before the rebuild is what filters the row out of
        // Approvals at once.
        _decidedHere.Add(row.Id);
        row.Outcome = approve ? ApprovalOutcome.Approved : ApprovalOutcome.Denied;
        row.IsNoteOpen = false;

        RebuildApprovals();

        // New decision, restarted window - only the LATEST decision's toast survives.
        _undoToastTimer?.Dispose();
        _undoHandle = handle;
        UndoText = (approve ? "Approved" : "Denied") + " \"" + row.Title + "\"";
        IsUndoVisible = true;
        // A one-shot timer on the injected TimeProvider, so tests can advance time. Its callback
        // runs off the UI thread, so the hide is marshalled through the dispatcher before touching
        // observable state.
        _undoToastTimer = _timeProvider.CreateTimer(
            _ => _uiDispatcher.Run(() =>
            {
                // Only the toast for the latest decision may hide itself. An older timer that
                // fires after a newer Decide has replaced _undoHandle leaves the newer toast
                // alone.
                if (ReferenceEquals(_undoHandle, handle))
                {
                    HideUndo();
                }
            }), state: null, dueTime: _approvalQueue.UndoWindow, period: Timeout.InfiniteTimeSpan);
    }

    private void HideUndo()
    {
        _undoToastTimer?.Dispose();
        _undoToastTimer = null;
        _undoHandle = null;
        IsUndoVisible = false;
    }

    /// <summary>
    /// An action was taken on one of THIS child's chores elsewhere - refresh the list quietly.
    /// </summary>
    private void OnChoreActioned(ChoreActionedMessage.Payload payload)
    {
        // Only messages about chores in the last loaded list trigger a refresh. Actions on other
        // children's chores are ignored.
        if (_chores.Any(c => c.Id == payload.ChoreId))
        {
            LoadTask = LoadCoreAsync(quiet: true);
        }
    }

    /// <summary>
    /// The outcome of a decision made on this page. A failure is handled here: the row is no longer
    /// treated as decided, the list reloads quietly and the error is reported.
    /// </summary>
    private void OnDecisionCommitted(object? sender, QuestDecisionCommittedEventArgs e)
    {
        // Successes and decisions made elsewhere are left to other handlers. Only a failed commit
        // for a chore decided here is claimed through Handled.
        if (e.Succeeded || !_decidedHere.Contains(e.Decision.ChoreId))
        {
            return;
        }

        e.Handled = true;
        // Removing the marker before the quiet reload lets the failed chore's row reappear if it
        // is still pending.
        _decidedHere.Remove(e.Decision.ChoreId);
        var verb = e.Decision.IsApproved ? "approve" : "deny";
        LoadTask = ReloadThenReportAsync($"Could not {verb} \"{e.Decision.Title}\". Try again.");
    }

    private async Task ReloadThenReportAsync(string message)
    {
        await LoadCoreAsync(quiet: true);
        // The message is set after the reload. LoadCoreAsync clears ErrorMessage at its start, so
        // setting it earlier would wipe it.
        ErrorMessage = message;
    }

    private void ApplyLevel(Core.Services.DTO.V2.ChoreRewards.QuestProgressDTO? progress)
    {
        if (progress is null)
        {
            Level = null;
            return;
        }

        // The existing summary is updated in place instead of replaced, so bindings to Level keep
        // the same instance.
        if (Level is null)
        {
            Level = new QuestLevelSummary(progress);
        }
        else
        {
            Level.Update(progress);
        }
    }

    /// <summary>
    /// This child's week + total counts and the seven-day chart, derived locally from the loaded chores
    /// for the given policy day's week.
    /// </summary>
    private void BuildStats(FamilyPolicyDay policyDay)
    {
        FamilyPolicyWeek week = FamilyPolicyWeek.For(policyDay);
        List<ChoreRewardItem> turnedIn = _chores.Where(c => c.CompletedAt.HasValue).ToList();
        List<ChoreRewardItem> approved = _chores.Where(c => c.IsApproved).ToList();
        // Week counts use ApprovedAt for approvals and CompletedAt for turn-ins, so a chore turned
        // in last week and approved this week counts only as approved this week.
        List<ChoreRewardItem> approvedThisWeek = approved.Where(c => week.Contains(c.ApprovedAt)).ToList();
        TurnedInThisWeek = turnedIn.Count(c => week.Contains(c.CompletedAt));
        ApprovedThisWeek = approvedThisWeek.Count;
        EarnedMinutesThisWeek = approvedThisWeek.Sum(c => c.RewardMinutes);
        TurnedInTotal = turnedIn.Count;
        ApprovedTotal = approved.Count;
        EarnedMinutesTotal = approved.Sum(c => c.RewardMinutes);
        List<TimeSpan> waits = approved
            .Where(c => c.CompletedAt is { } done && c.ApprovedAt is { } decided && decided >= done)
            .Select(c => c.ApprovedAt!.Value - c.CompletedAt!.Value)
            .ToList();
        // Averages ticks over approvals that carry both timestamps with approval not before
        // turn-in; for example waits of 10 and 30 minutes give 20. No qualifying approval leaves
        // AverageWait null rather than zero.
        AverageWait = waits.Count == 0 ? null : TimeSpan.FromTicks((long)waits.Average(w => w.Ticks));

        // Seven-day bar chart, Mon..Sun: turn-ins per day of this week.
        Dictionary<DateOnly, int> perDay = turnedIn
            .Where(c => week.Contains(c.CompletedAt))
            .GroupBy(c => week.DayOf(c.CompletedAt!.Value))
            .ToDictionary(g => g.Key, g => g.Count());
        // Peak is the busiest day's count, handed to every bar. With no turn-ins this week it is
        // 0.
        var peak = perDay.Count == 0 ? 0 : perDay.Values.Max();
        DayBars.Clear();
        for (var i = 0; i < 7; i++)
        {
            // DayLabels assumes week.Start falls on a Monday, so index i matches the labels M to
            // S.
            var day = week.Start.AddDays(i);
            // Days without turn-ins get 0. Only the bar whose date equals the policy day is marked
            // as today.
            DayBars.Add(new QuestDayBar(DayLabels[i], perDay.GetValueOrDefault(day), peak, day == policyDay.Date));
        }
    }
}
