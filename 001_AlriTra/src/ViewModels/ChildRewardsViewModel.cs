using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.ViewModels;

/// <summary>
/// Backs the child's rewards screen. It shows the XP level, the level ladder,
/// the recent weeks (days and quests) and the most recently approved rewards.
///
/// This screen is read-only. Every number comes from the family snapshot and
/// its progress block.
///
/// Lifecycle: loading, loaded or unavailable. A child with no resolvable
/// progress block is the distinct IsUnavailable state, not a failure. Any
/// other exception sets HasFailed, and the page offers Retry.
///
/// OnNavigatedTo starts the load without awaiting it. The task is exposed as
/// LoadTask.
///
/// - A null progress block sets IsUnavailable. The level and ladder are never
///   made up.
/// - With no week history, the week row falls back to progress.Week and has
///   no quest count.
/// - Recently approved rows are filtered to IsApproved. They are ordered by
///   ApprovedAt, newest first, and capped at RecentCount.
/// </summary>
public partial class ChildRewardsViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// This is the maximum number of approved chores shown in the recent list.
    /// </summary>
    public const int RecentCount = 5;

    private readonly IQuestDataLoader _loader;
    private readonly INavigationService _navigationService;
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// Generation counter. Only the newest load commits its result.
    /// </summary>
    private int _loadVersion;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSkeleton), nameof(ShowError), nameof(ShowUnavailable))]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent), nameof(ShowError))]
    private bool _hasFailed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowContent), nameof(ShowUnavailable))]
    private bool _isUnavailable;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Subtitle), nameof(ToNextText), nameof(ShowSkeleton), nameof(ShowContent))]
    private QuestLevelSummary? _level;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Subtitle))]
    private int? _questsCompleted;

    [ObservableProperty]
    private IReadOnlyList<LevelRung> _ladder = Array.Empty<LevelRung>();

    [ObservableProperty]
    private IReadOnlyList<RewardsWeekRow> _weeks = Array.Empty<RewardsWeekRow>();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRecent), nameof(ShowRecentEmpty))]
    private IReadOnlyList<RecentRewardRow> _recent = Array.Empty<RecentRewardRow>();

    public ChildRewardsViewModel(
        IQuestDataLoader loader,
        INavigationService navigationService,
        TimeProvider timeProvider)
    {
        _loader = loader;
        _navigationService = navigationService;
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// True while loading, as long as no level summary has arrived yet.
    /// </summary>
    public bool ShowSkeleton => IsLoading && Level is null;

    /// <summary>True once a level summary has resolved and no failure or
    /// unavailable state is active.</summary>
    public bool ShowContent => !HasFailed && !IsUnavailable && Level is not null;

    /// <summary>True when the last load failed and loading has finished. The
    /// page shows the Retry affordance.</summary>
    public bool ShowError => !IsLoading && HasFailed;

    /// <summary>True when the child has no resolvable progress block. This is
    /// not an error.</summary>
    public bool ShowUnavailable => !IsLoading && IsUnavailable;

    /// <summary>True when at least one reward was recently approved.</summary>
    public bool HasRecent => Recent.Count > 0;

    /// <summary>Empty state for recently approved rewards. This is not an
    /// error.</summary>
    public bool ShowRecentEmpty => !HasRecent;

    /// <summary>
    /// Second line for the header: the level, the streak and, when known, the
    /// total quests completed, joined with " · ". Empty until the level
    /// summary resolves.
    /// </summary>
    public string Subtitle
    {
        get
        {
            if (Level is null) return string.Empty;
            var bits = new List<string>
            {
                Level.LevelText,
                Level.StreakDays == 0 ? "No streak yet" : Level.StreakText,
            };
            if (QuestsCompleted is { } done)
                bits.Add($"{QuestFormat.Quests(done)} completed");
            return string.Join(" · ", bits);
        }
    }

    /// <summary>
    /// Progress text toward the next level. Empty until the level resolves.
    /// </summary>
    public string ToNextText => Level?.ToNextText ?? string.Empty;

    /// <summary>The load started by OnNavigatedTo() or Retry(). It never
    /// faults; load failures set HasFailed instead.</summary>
    public Task LoadTask { get; private set; }

    /// <summary>
    /// Starts the load without awaiting it.
    /// </summary>
    public void OnNavigatedTo(object parameter)
    {
        // Each navigation replaces LoadTask. An earlier load keeps running but can no longer
        // commit once a newer one has started.
        LoadTask = LoadAsync();
    }

    public void OnNavigatedFrom() { }

    /// <summary>
    /// Retry affordance (ShowError). Runs the load again, so a transient
    /// failure can recover without navigating away. Returns the load task.
    /// </summary>
    [RelayCommand]
    private Task Retry() => LoadTask = LoadAsync();

    /// <summary>
    /// Secondary CTA: back to the quest board. Goes back when there is
    /// history. Otherwise it navigates to the board.
    /// </summary>
    [RelayCommand]
    private void BackToQuests()
    {
        // GoBack is only tried when CanGoBack is true. If it still returns false, the board is
        // opened directly.
        if (!_navigationService.CanGoBack || !_navigationService.GoBack())
        {
            _navigationService.NavigateTo(typeof(ChildQuestBoardViewModel).FullName!, null, false);
        }
    }

    /// <summary>
    /// Loads the family snapshot and builds the level, ladder, weeks and
    /// recent rewards from the first child's progress block. A load failure
    /// sets HasFailed (Retry). A child with no resolvable progress block sets
    /// IsUnavailable, which is distinct from a failure.
    /// </summary>
    private async Task LoadAsync()
    {
        // Each load takes a new generation number. Later steps compare it with _loadVersion so
        // only the newest load commits data or clears the loading and failure flags.
        var version = ++_loadVersion;

        IsLoading = true;
        // A new load clears the failure before awaiting, so ShowError hides and the skeleton can
        // show while it runs.
        HasFailed = false;
        try
        {
            var snapshot = await _loader!.LoadAsync();
            var child = snapshot?.Children.FirstOrDefault();
            var progress = child?.Progress;

            // Only commit the result if no newer load has started.
            if (version != _loadVersion) return;

            // IsUnavailable changes only when a load reaches this point. Loads that throw or are
            // superseded leave it as it was.
            IsUnavailable = progress is null;
            if (progress is null) return;

            // One timestamp is taken per load, so all recent rows are measured against the same
            // moment.
            var now = _timeProvider.GetUtcNow().UtcDateTime;
            var hasHistory = progress.RecentWeeks.Count > 0;

            Level = new QuestLevelSummary(progress);
            // Without week history the total is left null, so Subtitle omits the "completed" part.
            QuestsCompleted = hasHistory ? progress.QuestsCompleted : null;

            // The ladder always reaches the child's current level, even past MaxLevel. With
            // MaxLevel 5 and Level 7 it has rungs 1 to 7. A negative topLevel makes
            // Enumerable.Range throw, which the catch turns into HasFailed.
            var topLevel = System.Math.Max(progress.MaxLevel, progress.Level);
            Ladder = Enumerable
                .Range(1, topLevel)
                .Select(level => new LevelRung(level, progress.Level, topLevel))
                .ToList();

            // The progress.Week fallback carries no per-week quest count.
            Weeks = hasHistory
                ? progress.RecentWeeks
                    .Select((week, i) => new RewardsWeekRow(
                        RewardsWeekRow.LabelFor(progress.RecentWeeks.Count - 1 - i),
                        week.Days,
                        week.Quests))
                    .ToList()
                : new List<RewardsWeekRow>
                {
                    new(RewardsWeekRow.LabelFor(0), progress.Week, null),
                };

            // child cannot be null here, because progress was read from it and is non-null at this
            // point.
            Recent = (child!.Chores)
                .Where(c => c.IsApproved)
                .OrderByDescending(c => c.ApprovedAt)
                .Take(RecentCount)
                .Select(c => new RecentRewardRow(c, now))
                .ToList();
        }
        catch
        {
            // Only surface the error if no newer load has started (a stale earlier
            // failure must not flip a later load's loading view).
            if (version == _loadVersion) HasFailed = true;
        }
        finally
        {
            // A superseded load must not clear the newer load's loading flag.
            if (version == _loadVersion) IsLoading = false;
        }
    }
}
