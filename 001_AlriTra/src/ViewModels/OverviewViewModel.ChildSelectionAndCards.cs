/*
 * Keeps the parent dashboard's child-related state in step: per-child family member cards, the
 * selected child's pending requests and outcomes, and a short triage list. Card data for every
 * child is fetched concurrently and combined with the last known snapshot when fresh reads fail.
 * The results are then merged into the existing observable collections in place, so item instances
 * that are already bound are reused. Any change to PendingRequests is meant to end in
 * UpdatePendingRequestMetrics, which recounts, resyncs the selected child's lists and rebuilds
 * triage. Load version counters decide whether a finished family card load may still be applied.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.UI.Dispatching;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// Shows at most three triage rows: pending requests oldest first, then children with quest
    /// approvals waiting. TriageCount still counts every request and every pending quest. Example:
    /// 2 requests and one card with 4 pending quests give TriageCount 6 and three rows (2 requests
    /// plus 1 quest row).
    /// </summary>
    private void RebuildTriageItems()
    {
        var now = DateTime.UtcNow;
        var requests = PendingRequests.Where(request => request.IsPending).OrderBy(request => request.CreatedAt).ToList();
        var childrenWithQuests = FamilyMemberCards.Where(card => card.PendingQuestApprovalCount > 0).ToList();
        TriageCount = requests.Count + childrenWithQuests.Sum(card => card.PendingQuestApprovalCount);
        TriageTitleText = AlriTra.Helpers.ParentTriageFormatter.TitleText(TriageCount);
        TriageOldestText = AlriTra.Helpers.ParentTriageFormatter.OldestText(requests.Count > 0 ? requests[0].CreatedAt : null, now);

        // Existing items are looked up by key ("request:"+id or "quests:"+userId), so a row for
        // the same request or child keeps its object and only its fields change.
        var existing = TriageItems.ToDictionary(item => item.Key, item => item, StringComparer.Ordinal);
        var merged = new List<TriageItem>(3);
        foreach (var request in requests)
        {
            if (merged.Count == 3)
                break;
            var item = existing.GetValueOrDefault("request:" + request.RequestId) ?? new TriageItem("request:" + request.RequestId);
            item.Request = request;
            // Member stays null when no card has the request's child id (compared
            // case-insensitively).
            item.Member = FamilyMemberCards.FirstOrDefault(card => string.Equals(card.UserId, request.ChildUserId, StringComparison.OrdinalIgnoreCase));
            item.Title = AlriTra.Helpers.ParentTriageFormatter.RequestTitle(request.ChildName, request.RequestedMinutes, request.IsGameTime);
            item.Detail = PendingRequestCard.FormatElapsedTime(request.CreatedAt);
            merged.Add(item);
        }
        foreach (var card in childrenWithQuests)
        {
            if (merged.Count == 3)
                break;
            var item = existing.GetValueOrDefault("quests:" + card.UserId) ?? new TriageItem("quests:" + card.UserId);
            item.Request = null;
            item.Member = card;
            item.Title = AlriTra.Helpers.ParentTriageFormatter.QuestTitle(card.Name, card.PendingQuestApprovalCount);
            item.Detail = "Waiting for your review";
            merged.Add(item);
        }

        // Positions are merged in place: differing slots are overwritten, extra items are
        // appended, and the tail is trimmed below. Slots that already hold the same item raise no
        // change notification.
        for (var i = 0; i < merged.Count; i++)
        {
            if (i >= TriageItems.Count)
                TriageItems.Add(merged[i]);
            else if (TriageItems[i] != merged[i])
                TriageItems[i] = merged[i];
        }
        while (TriageItems.Count > merged.Count)
            TriageItems.RemoveAt(TriageItems.Count - 1);
    }

    /// <summary>
    /// Recomputes dependent values after <see cref="PendingRequests"/> changes.
    /// </summary>
    private void UpdatePendingRequestMetrics()
    {
        // Only requests still marked pending are counted, even if the collection holds other rows.
        PendingRequestCount = PendingRequests.Count(r => r.IsPending);
        HasPendingRequests = PendingRequestCount > 0;

        // HasRequestCards is computed elsewhere and needs an explicit notification.
        OnPropertyChanged(nameof(HasRequestCards));
        SyncSelectedChildRequests();
        RebuildTriageItems();
    }

    /// <summary>
    /// Does nothing when the id already matches the selection, compared case-insensitively. It
    /// searches Children first and then _children. An unknown id leaves the current selection
    /// unchanged.
    /// </summary>
    public void SelectChild(string userId)
    {
        if (string.Equals(SelectedChild?.UserId, userId, StringComparison.OrdinalIgnoreCase))
            return;

        var child = Children.FirstOrDefault(c => string.Equals(c.UserId, userId, StringComparison.OrdinalIgnoreCase))
            ?? _children.FirstOrDefault(c => string.Equals(c.UserId, userId, StringComparison.OrdinalIgnoreCase));
        if (child is not null)
            SelectedChild = child;
    }

    /// <summary>
    /// A null or empty left id never matches, so with no child selected no card counts as selected
    /// and no request belongs to the selection.
    /// </summary>
    private static bool IsSameUser(string? left, string? right)
        => !string.IsNullOrEmpty(left) && string.Equals(left, right, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Sets IsSelected on every card so that at most the matching card is true. SelectedChildCard
    /// becomes null when no card matches. It then refreshes the titles and request lists that
    /// depend on the selection.
    /// </summary>
    private void SyncSelectedChildScope()
    {
        FamilyMemberCard? selected = null;
        foreach (var memberCard in FamilyMemberCards)
        {
            var isSelected = IsSameUser(memberCard.UserId, SelectedChild?.UserId);
            memberCard.IsSelected = isSelected;
            if (isSelected)
                selected = memberCard;
        }

        SelectedChildCard = selected;

        OnPropertyChanged(nameof(WeeklyUsageTitle));
        OnPropertyChanged(nameof(SelectedChildRequestsTitle));
        OnPropertyChanged(nameof(SelectedChildNoRequestsText));
        SyncSelectedChildRequests();
    }

    /// <summary>
    /// First recomputes each card's pending time request count from all pending requests. It then
    /// narrows requests and outcomes to the selected child. With no selection both narrowed lists
    /// become empty.
    /// </summary>
    private void SyncSelectedChildRequests()
    {
        var selectedUserId = SelectedChild?.UserId;
        foreach (var card in FamilyMemberCards)
            card.PendingTimeRequestCount = PendingRequests.Count(r => r.IsPending && IsSameUser(r.ChildUserId, card.UserId));

        SyncCollection(SelectedChildPendingRequests, PendingRequests.Where(r => IsSameUser(r.ChildUserId, selectedUserId)).ToList());
        SyncCollection(SelectedChildPendingRequestOutcomes, PendingRequestOutcomes.Where(r => IsSameUser(r.ChildUserId, selectedUserId)).ToList());

        SelectedChildPendingRequestCount = SelectedChildPendingRequests.Count(r => r.IsPending);
        HasSelectedChildPendingRequests = SelectedChildPendingRequestCount > 0;
        // Unlike the pending count, this is true for any row, including non-pending requests and
        // outcome rows.
        HasSelectedChildRequestCards = SelectedChildPendingRequests.Count > 0 || SelectedChildPendingRequestOutcomes.Count > 0;
    }

    /// <summary>
    /// Makes target match source in content and order without clearing it. Removal runs back to
    /// front so indices stay valid. Example: target [A,B,C] and source [C,A]: B is removed giving
    /// [A,C], then C is moved from index 1 to 0 giving [C,A]. Membership uses Contains and IndexOf,
    /// while the position check uses reference identity.
    /// </summary>
    private static void SyncCollection<T>(ObservableCollection<T> target, IReadOnlyList<T> source) where T : class
    {
        for (var i = target.Count - 1; i >= 0; i--)
        {
            if (!source.Contains(target[i]))
                target.RemoveAt(i);
        }

        for (var i = 0; i < source.Count; i++)
        {
            if (i >= target.Count || !ReferenceEquals(target[i], source[i]))
            {
                var existingIndex = target.IndexOf(source[i]);
                if (existingIndex >= 0)
                    target.Move(existingIndex, i);
                else
                    target.Insert(i, source[i]);
            }
        }
    }

    /// <summary>
    /// Replaces the row's actionable badge with the final answer/expiry outcome.
    /// The request moves to the outcome list so the parent sees what happened.
    /// </summary>
    private void ShowRequestOutcomeInList(PendingRequestCard request, PendingRequestCardState outcome, int? approvedMinutes = null)
    {
        // The same card instance is marked with its outcome and then moved from the pending list
        // to the outcome list.
        request.SetOutcome(outcome, approvedMinutes);

        var requestIndex = FindPendingRequestIndex(request.RequestId);
        if (requestIndex >= 0)
            PendingRequests.RemoveAt(requestIndex);

        // This holds the card itself. Any earlier outcome row with the same request id is dropped
        // so each request appears once.
        var existingOutcomeIndex = PendingRequestOutcomes.FirstOrDefault(r => r.RequestId == request.RequestId);
        if (existingOutcomeIndex is not null)
            PendingRequestOutcomes.Remove(existingOutcomeIndex);

        // Outcomes are kept newest first.
        PendingRequestOutcomes.Insert(0, request);
        UpdatePendingRequestMetrics();
    }

    /// <summary>
    /// Removes a resolved request row from the outcome list after its display window.
    /// </summary>
    private async Task RemoveRequestAfterOutcomeAsync(PendingRequestCard request)
    {
        try
        {
            // Waits RequestOutcomeDisplayMs, then removes the row through RunOnUiThreadAsync.
            await Task.Delay(RequestOutcomeDisplayMs);

            await RunOnUiThreadAsync(() =>
            {
                // The row may already be gone, for example replaced by a later outcome card for
                // the same request, so removal only happens if this exact instance is still
                // listed.
                if (PendingRequestOutcomes.Contains(request))
                {
                    PendingRequestOutcomes.Remove(request);
                    UpdatePendingRequestMetrics();
                }
            });
        }
        catch (Exception ex)
        {
            // Failures here only affect a transient row, so they are logged at debug level and not
            // rethrown.
            _logger.LogDebug(ex, "Could not clear the outcome row for request {RequestId}", request.RequestId);
        }
    }

    /// <summary>
    /// Linear scan with ordinal equality. Returns -1 when the id is not in PendingRequests.
    /// </summary>
    private int FindPendingRequestIndex(string requestId)
    {
        for (var i = 0; i < PendingRequests.Count; i++)
        {
            if (PendingRequests[i].RequestId == requestId)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Cached points for the child are shown immediately and clear the loading flag. Without them,
    /// loading is flagged only when a snapshot coordinator exists; otherwise the flag is left as it
    /// is.
    /// </summary>
    private void TryShowCachedWeek(string childUserId)
    {
        if (_lastKnownWeeklyPointsByChild.TryGetValue(childUserId, out var cachedPoints) && cachedPoints.Count > 0)
        {
            ReplaceWeeklyBarPoints(cachedPoints);
            IsWeeklyUsageLoading = false;
        }
        else if (_overviewSnapshotCoordinator is not null)
        {
            IsWeeklyUsageLoading = true;
        }
    }

    private async Task RefreshSelectedChildOverviewAsync(string childUserId)
    {
        // The navigation version is read before the load starts and passed on together with the
        // token from BeginOverviewLoad.
        var captured = Volatile.Read(ref _navigationLoadVersion);
        var userKey = CachePartition.BuildRetentionKey(_userInfoStorageService);
        var cancellationToken = BeginOverviewLoad();
        try
        {
            // The snapshot is saved only when the load reports true. Cancellation is swallowed
            // below without logging.
            if (await LoadParentOverviewSnapshotAsync(captured, userKey, childUserId, cancellationToken, true, false))
                SaveParentOverviewSnapshot();

            IsWeeklyUsageLoading = false;
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to refresh overview for selected child {ChildUserId}.", childUserId);
            IsWeeklyUsageLoading = false;
        }
    }

    private async Task LoadFamilyMemberCardsAsync(List<FamilyMember> children, int? expectedLoadVersion = null)
    {
        try
        {
            // This call's version is taken before any await, so a later call bumps the counter and
            // ShouldApplyLoadResult can compare against it once fetching ends.
            var localLoadVersion = Interlocked.Increment(ref _familyCardsLoadVersion);
            await SyncSessionsBeforeUsageReadAsync();
            var builtCards = new List<FamilyMemberCard>(children.Count);
            var snapshots = new Dictionary<string, ChildUsageSnapshot>(StringComparer.Ordinal);

            // Task.WhenAll returns results in input order, so cards are built in the same order as
            // children.
            var childFetches = await Task.WhenAll(children.Select(FetchChildCardDataAsync));
            foreach (var fetch in childFetches)
            {
                var child = fetch.Child;
                var today = fetch.PolicyDay.DayOfWeekName;
                var usageMinutes = 0d;
                double? limitMinutes = null;
                var gameMinutes = 0d;
                double? gameLimitMinutes = null;
                var dailyStats = fetch.DailyStats;
                var hasLimits = false;
                if (dailyStats is not null)
                {
                    // Negative durations are clamped to zero.
                    usageMinutes = Math.Max(0, dailyStats.TotalScreenTime.TotalMinutes);
                    gameMinutes = Math.Max(0, dailyStats.TotalGameTime.TotalMinutes);
                }

                // This replaces the game minutes read from dailyStats just above with the
                // resolver's result, which is also given dailyStats.
                gameMinutes = ResolveTodayGameUsageMinutes(child.UserId, dailyStats, fetch.TodayGameUsage);

                var screenUsageFallbackMinutes = fetch.TodayScreenUsageFallback;
                // The fallback can only raise screen usage. Example: stats 30 min and fallback 45
                // min give 45.
                if (screenUsageFallbackMinutes > 0)
                    usageMinutes = Math.Max(usageMinutes, screenUsageFallbackMinutes);

                var limits = fetch.Limits;
                if (limits?.UsageLimitByDay is not null)
                {
                    // Once a day table exists, both limits start at 0. If today's day name is
                    // missing from the table, the limits stay 0 rather than null.
                    hasLimits = true;
                    limitMinutes = 0d;
                    gameLimitMinutes = 0d;
                    var currentDay = limits.UsageLimitByDay
                        .FirstOrDefault(d => d.Day.Equals(today, StringComparison.OrdinalIgnoreCase));
                    if (currentDay is not null)
                    {
                        limitMinutes = currentDay.ScreenTime?.TimeLimitMinutes ?? 0;
                        gameLimitMinutes = currentDay.Game?.TimeLimitMinutes ?? 0;
                    }
                }

                // Approved extensions are added only when both stats and limits were read.
                // Example: a 60 min limit plus a 15 min extension gives 75.
                if (dailyStats is not null && hasLimits)
                {
                    limitMinutes += dailyStats.ApprovedExtensionScreenTimeMinutes;
                    gameLimitMinutes += dailyStats.ApprovedExtensionGameTimeMinutes;
                }

                // The last snapshot is used only when no limits were read. Its limits then replace
                // the null values.
                var fallbackSnapshot = !hasLimits && _latestChildUsageSnapshotsByChild.TryGetValue(child.UserId, out var snapshot)
                    ? snapshot
                    : null;
                if (fallbackSnapshot != null)
                {
                    limitMinutes = fallbackSnapshot.ScreenLimitMinutes;
                    gameLimitMinutes = fallbackSnapshot.GameLimitMinutes;
                }

                // Usage is taken from the snapshot only when nothing fresh came back for this
                // child: no stats, no successful game read, no positive screen fallback and no
                // limits.
                var hasResolvedUsage = dailyStats is not null || fetch.TodayGameUsage.IsSuccess || screenUsageFallbackMinutes > 0 || hasLimits;
                if (!hasResolvedUsage && fallbackSnapshot is not null)
                {
                    // Transient reads can fail for every card at once (DNS, offline), resetting the
                    // dashboard to "No usage". Hold the last known values when
                    // a child has no fresh reading this refresh.
                    usageMinutes = fallbackSnapshot.ScreenUsageMinutes;
                    gameMinutes = fallbackSnapshot.GameUsageMinutes;
                    _logger.LogDebug("Using last-known usage snapshot for child {ChildUserId} after a transient load failure.", child.UserId);
                }

                // The snapshot is stamped with the expected load version, or the current
                // navigation version when none was given.
                var snapshotValue = new ChildUsageSnapshot(child.UserId, usageMinutes, limitMinutes, gameMinutes, gameLimitMinutes, expectedLoadVersion ?? _navigationLoadVersion);
                snapshots[child.UserId] = snapshotValue;
                builtCards.Add(FamilyMemberCard.Create(child, snapshotValue.ScreenUsageMinutes, snapshotValue.ScreenLimitMinutes, snapshotValue.GameUsageMinutes, snapshotValue.GameLimitMinutes, fetch.PolicyDay.TodayDate));
            }

            // When ShouldApplyLoadResult rejects this load, nothing is applied, including the
            // snapshot dictionary and the saved overview.
            if (!ShouldApplyLoadResult(expectedLoadVersion, localLoadVersion, _familyCardsLoadVersion))
                return;

            ReplaceFamilyMemberCards(builtCards);
            // The dictionary is refilled from this load only, so children absent from it lose
            // their fallback snapshot.
            _latestChildUsageSnapshotsByChild.Clear();
            foreach (var (childUserId, snapshotValue) in snapshots)
                _latestChildUsageSnapshotsByChild[childUserId] = snapshotValue;

            HasFamilyMembers = FamilyMemberCards.Count > 0;
            _hasLoadedFamilyMembersModule = true;
            SaveParentOverviewSnapshot();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load family member cards");
        }
    }

    private async Task<ChildCardFetch> FetchChildCardDataAsync(FamilyMember child)
    {
        // The family id must be resolved before the policy day, and the policy day's date string
        // is needed for daily statistics. After that the four reads run concurrently.
        var usageFamilyId = await ResolveUsageFamilyIdAsync(child.UserId);
        var policyDay = await ResolvePolicyDayContextAsync(usageFamilyId);
        var dailyStatsTask = TryGetDailyStatisticsForCardAsync(child.UserId, policyDay.TodayStr, usageFamilyId);
        var todayGameTask = GetTodayUsageResultAsync(child.UserId, "GameTime", usageFamilyId);
        var todayScreenTask = GetTodayUsageMinutesSafelyAsync(child.UserId, "ScreenTime", usageFamilyId);
        var limitsTask = TryGetUsageLimitsForCardAsync(child.UserId, usageFamilyId);
        await Task.WhenAll(dailyStatsTask, todayGameTask, todayScreenTask, limitsTask);
        // Reading Result here does not block, because all four tasks have already completed.
        return new ChildCardFetch(child, policyDay, dailyStatsTask.Result, todayGameTask.Result, todayScreenTask.Result, limitsTask.Result);
    }

    private async Task<string?> ResolveUsageFamilyIdAsync(string childUserId)
        => await _childActiveFamilyResolver.ResolveChildActiveFamilyIdAsync(childUserId) ?? _currentFamilyId;

    private async Task<DailySummaryDTO?> TryGetDailyStatisticsForCardAsync(string childUserId, string todayStr, string? familyId)
    {
        try
        {
            return await _usageServiceV2.GetDailyStatisticsAsync(childUserId, todayStr, familyId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load daily statistics for child {ChildUserId}", childUserId);
            return null;
        }
    }

    private async Task<UsageLimitsDTO?> TryGetUsageLimitsForCardAsync(string childUserId, string? familyId)
    {
        try
        {
            // A blank family id returns null without calling the service. This leaves hasLimits
            // false, so the card can fall back to the last snapshot.
            if (string.IsNullOrWhiteSpace(familyId))
                return null;

            return await _settingsServiceV2.GetUsageLimitsAsync(childUserId, familyId);
        }
        catch (Exception ex)
        {
            _logger!.LogWarning(ex, "Failed to load limits for child {ChildUserId}", childUserId);
            return null;
        }
    }

    /// <summary>
    /// Reorders FamilyMemberCards to match cards, updating existing instances through
    /// UpdateFamilyMemberCard instead of replacing them. Example: existing [B,A] and incoming
    /// [A,C]: A is updated and moved to 0 giving [A,B], C is inserted at 1 giving [A,C,B], and the
    /// back-to-front pass removes B.
    /// </summary>
    private void ReplaceFamilyMemberCards(IReadOnlyList<FamilyMemberCard> cards)
    {
        for (var i = 0; i < cards.Count; i++)
        {
            var incoming = cards[i];
            var existingIndex = FindFamilyMemberCardIndex(incoming.UserId);
            if (existingIndex < 0)
            {
                FamilyMemberCards.Insert(i, incoming);
                continue;
            }

            var existing = FamilyMemberCards[existingIndex];
            UpdateFamilyMemberCard(existing, incoming);
            if (existingIndex != i)
            {
                FamilyMemberCards.RemoveAt(existingIndex);
                FamilyMemberCards.Insert(i, existing);
            }
        }

        for (var i = FamilyMemberCards.Count - 1; i >= 0; i--)
        {
            if (cards.Any(card => card.UserId == FamilyMemberCards[i].UserId))
                continue;
            FamilyMemberCards.RemoveAt(i);
        }

        // Card instances may be new, so weekly summaries are attached again after every replace.
        AssignWeeklySummaries();
    }

    internal void ApplyWeeklySummaries(OverviewModuleDTO<List<OverviewWeeklySummaryDTO>> module)
    {
        // An unavailable module keeps the previous summaries. Null data becomes an empty list,
        // which clears Week on every card.
        if (!module.IsAvailable)
            return;
        _weeklySummaries = module.Data ?? new List<OverviewWeeklySummaryDTO>();
        AssignWeeklySummaries();
    }

    private void AssignWeeklySummaries()
    {
        // Nothing is assigned until summaries have been applied at least once.
        if (_weeklySummaries is null)
            return;
        // The same peak value is passed to every card's view. Entries with a blank child id are
        // skipped, and cards without a summary get a null Week.
        var max = WeeklySummaryView.PeakDayMinutes(_weeklySummaries);
        var byChild = _weeklySummaries.Where(s => !string.IsNullOrWhiteSpace(s.ChildUserId))
            .ToDictionary(s => s.ChildUserId, s => s, StringComparer.OrdinalIgnoreCase);
        foreach (var card in FamilyMemberCards)
            card.Week = byChild.TryGetValue(card.UserId, out var summary) ? new(summary, max) : null;
        OnPropertyChanged(nameof(SelectedWeek));
        OnPropertyChanged(nameof(ShowWeeklyEmptyState));
    }

    /// <summary>
    /// Exact ordinal match on UserId. Returns -1 when absent.
    /// </summary>
    private int FindFamilyMemberCardIndex(string userId)
    {
        for (var i = 0; i < FamilyMemberCards.Count; i++)
        {
            if (FamilyMemberCards[i].UserId == userId)
                return i;
        }

        return -1;
    }

    private FamilyMemberCard? FindExistingFamilyMemberCard(string userId)
    {
        var index = FindFamilyMemberCardIndex(userId);
        return index >= 0 ? FamilyMemberCards[index] : null;
    }

    /// <summary>
    /// Returns the largest of incoming, weekly-today and existing minutes, each clamped at zero.
    /// Existing minutes count only if their usage day falls on today. Example: incoming 20,
    /// existing 35 from today and weekly 30 give 35. If the existing value is from yesterday, the
    /// result is 30.
    /// </summary>
    private static double ResolveRetainedTodayUsageMinutes(
        double incomingMinutes,
        double existingMinutes,
        DateTime? existingUsageDay,
        double weeklyTodayMinutes,
        DateOnly today)
    {
        var retainedExistingMinutes = existingUsageDay is { } usageDay &&
                                      DateOnly.FromDateTime(usageDay) == today
            ? Math.Max(0, existingMinutes)
            : 0;

        return Math.Max(
            Math.Max(Math.Max(0, incomingMinutes), retainedExistingMinutes),
            Math.Max(0, weeklyTodayMinutes));
    }
}
