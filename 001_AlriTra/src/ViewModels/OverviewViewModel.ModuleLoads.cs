/*
 * Loads several parent-overview modules and applies them to bound UI state: remaining-ceiling
 * availability per pending request, pending quest approval counts, active-family indicators, the
 * weekly usage chart, current activity and the pending request list. The usual path is to fetch
 * per child in parallel, give each item its own fallback so one failure doesn't sink the batch,
 * then apply the results on the UI thread. Observable collections are patched in place rather than
 * cleared, so bound objects stay alive. Shared state includes _currentFamilyId, the per-child
 * caches of weekly points and quest counts, and a load-version counter that lets a weekly load
 * discard its result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Helpers;
using AlriTra.Helpers.LiveChart;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Views;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// Loads the latest remaining usage ceilings for each pending time request.
    /// Each unique (child + limit type) pair is read in parallel, and the results are
    /// applied to the pending request cards on the UI thread.
    /// </summary>
    private async Task LoadScopeAvailabilityAsync(IReadOnlyList<PendingRequestCard> requests)
    {
        // Without the service, any request or a family id, nothing is read and no card's
        // ScopeAvailability changes.
        if (_usageLimitStatusService == null || requests.Count == 0 || string.IsNullOrWhiteSpace(_currentFamilyId))
        {
            return;
        }

        // Fetch ceilings for each unique (child + limitType) in parallel.
        // A single child's read failure falls back to TimeExtensionScopeAvailability.Unknown
        // for that child only.
        var fetches = requests
            .Select(r => (r.ChildUserId, Type: r.IsGameTime ? OwningDayLimitType.GameTime : OwningDayLimitType.ScreenTime))
            .Distinct()
            .ToList();
        // Each lambda catches its own failure, so Task.WhenAll doesn't fault because one read
        // failed. For example, game and screen requests for child A plus a second game request for
        // A give two distinct pairs and two reads.
        var results = await Task.WhenAll(fetches.Select(async pair =>
        {
            try
            {
                var check = await _usageLimitStatusService.GetFreshAsync(
                    pair.ChildUserId, _currentFamilyId, pair.Type);
                return (pair, TimeExtensionScopeAvailability.FromUsageCheck(check));
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to read {LimitType} ceilings for child {ChildUserId}.", pair.Type, pair.ChildUserId);
                return (pair, TimeExtensionScopeAvailability.Unknown);
            }
        }));

        // Results are matched against the live PendingRequests collection, not the requests
        // argument, so every card with the same child and limit type receives the value, including
        // cards added after the fetch began.
        await RunOnUiThreadAsync(() =>
        {
            foreach (var (pair, availability) in results)
            {
                foreach (var request in PendingRequests)
                {
                    var requestType = request.IsGameTime ? OwningDayLimitType.GameTime : OwningDayLimitType.ScreenTime;
                    if (request.ChildUserId == pair.ChildUserId && requestType == pair.Type)
                    {
                        request.ScopeAvailability = availability;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Counts only chore assignments whose status is PendingApproval, per child. The results must
    /// stay index-aligned with children, because ApplyPendingQuestApprovalCounts pairs them by
    /// position.
    /// </summary>
    private async Task LoadPendingQuestApprovalsAsync(List<FamilyMember> children)
    {
        if (string.IsNullOrWhiteSpace(_currentFamilyId) || children.Count == 0)
        {
            return;
        }

        try
        {
            bool choreRewardsEnabled;
            try
            {
                choreRewardsEnabled = await _familyFeaturesService.GetChoreRewardsEnabledAsync(_currentFamilyId);
            }
            catch (Exception ex)
            {
                // When the entitlement check fails, counts and cache are left as they were, unlike
                // the disabled case below, which zeroes them.
                _logger.LogDebug(ex, "Skipping pending quest approval counts; entitlement check failed.");
                return;
            }
            if (!choreRewardsEnabled)
            {
                // With chore rewards off, every child gets 0, so stale badges are cleared and
                // triage is rebuilt.
                ApplyPendingQuestApprovalCounts(children, Enumerable.Repeat(0, children.Count).ToList());
                return;
            }

            // Task.WhenAll returns results in input order, which keeps counts[i] matched to
            // children[i].
            var counts = await Task.WhenAll(children.Select(async child =>
            {
                try
                {
                    var assignments = await _choreRewardsService.GetChoresAsync(
                        child.UserId,
                        _currentFamilyId);
                    // The status match ignores case, so "pendingapproval" also counts.
                    return assignments.Count(assignment =>
                        string.Equals(
                            assignment.Status,
                            "PendingApproval",
                            StringComparison.OrdinalIgnoreCase));
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to load pending quest approvals for child {ChildUserId}", child.UserId);
                    // A failed read reports 0 for that child, which overwrites its cached count in
                    // ApplyPendingQuestApprovalCounts.
                    return 0;
                }
            }));

            ApplyPendingQuestApprovalCounts(children, counts);
        }
        catch (Exception ex)
        {
            // Catches failures outside the per-child reads, such as one raised while applying
            // counts.
            _logger.LogWarning(ex, "Failed to load pending quest approval counts");
        }
    }

    /// <summary>
    /// Loads active-family indicators for the current family roster from the shared
    /// overview snapshot and applies them to the family member cards.
    /// </summary>
    private async Task LoadActiveFamilyIndicatorsAsync(List<FamilyMember> children)
    {
        // Skipped when the parent overview can't refresh, or when there is no family, no child or
        // no snapshot coordinator.
        if (!CanRefreshParentOverview || string.IsNullOrWhiteSpace(_currentFamilyId) || children.Count == 0 || _overviewSnapshotCoordinator == null)
        {
            return;
        }

        try
        {
            // The snapshot key is built from the cached account key, family id and role.
            var key = OverviewSnapshotKey.Create(
                CachePartition.GetAccountKey(_userInfoStorageService),
                CachePartition.GetFamilyId(_userInfoStorageService),
                CachePartition.GetRole(_userInfoStorageService),
                null);
            var overview = await _overviewSnapshotCoordinator.GetOverviewAsync(key);

            var indicatorModule = overview.Parent?.FamilyIndicators;
            // A missing or unavailable module returns early and leaves the cards' current flags
            // untouched.
            if (indicatorModule == null || !indicatorModule.IsAvailable)
            {
                return;
            }

            // Entries without a child id are dropped, and ids are grouped ignoring case with the
            // last entry kept. For example, entries for "abc" then "ABC" leave one key holding the
            // second entry.
            Dictionary<string, AlriTra.Core.Services.DTO.V2.Overview.OverviewFamilyIndicatorDTO> indicators =
                (indicatorModule.Data ?? new List<AlriTra.Core.Services.DTO.V2.Overview.OverviewFamilyIndicatorDTO>())
                .Where(item => !string.IsNullOrWhiteSpace(item.ChildUserId))
                .GroupBy(item => item.ChildUserId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group => group.Last(),
                    StringComparer.OrdinalIgnoreCase);

            EnqueueOnUiThread(() =>
            {
                foreach (var card in FamilyMemberCards)
                {
                    if (indicators.TryGetValue(card.UserId, out var indicator))
                    {
                        // A child counts as active elsewhere exactly when the indicator says it
                        // isn't active in this family. The family name is shown only in that case.
                        card.IsActiveInOtherFamily = !indicator.IsActiveInCurrentFamily;
                        card.ActiveFamilyName = card.IsActiveInOtherFamily ? indicator.ActiveFamilyName : string.Empty;
                    }
                    else
                    {
                        // Cards with no indicator in the snapshot are reset, so earlier flags
                        // don't linger.
                        card.IsActiveInOtherFamily = false;
                        card.ActiveFamilyName = string.Empty;
                    }
                }
            });
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load active-family indicators");
        }
    }

    /// <summary>
    /// Pairs children and counts by position and stops at the shorter list. The cache is updated
    /// even for children without a card, and triage items are always rebuilt afterwards.
    /// </summary>
    private void ApplyPendingQuestApprovalCounts(
        IReadOnlyList<FamilyMember> children,
        IReadOnlyList<int> counts)
    {
        for (var i = 0; i < children.Count && i < counts.Count; i++)
        {
            var childId = children[i].UserId;
            var count = counts[i];
            _lastKnownPendingQuestCountsByChild[childId] = count;
            // Card lookup compares ids with ordinal, case-sensitive equality, unlike the
            // case-insensitive matching used for indicators.
            var card = FamilyMemberCards.FirstOrDefault(c => c.UserId == childId);
            if (card != null)
            {
                card.PendingQuestApprovalCount = count;
            }
        }

        RebuildTriageItems();
    }

    /// <summary>
    /// Builds the seven-day chart for one child from fresh summaries, then last-known points, then
    /// an empty week, and applies it only if the load-version check passes.
    /// </summary>
    private async Task LoadWeeklyUsageAsync(
        FamilyMember? child,
        int? expectedLoadVersion = null)
    {
        if (child == null)
        {
            // With no child, the module is still marked loaded and the snapshot saved, so the
            // overview isn't left waiting on it.
            _hasLoadedWeeklyUsageModule = true;
            SaveParentOverviewSnapshot();
            return;
        }

        // This return sits outside the try, so EndWeeklyLoad runs only for loads that actually
        // began.
        if (!TryBeginWeeklyLoad(child.UserId))
        {
            return;
        }

        try
        {
            // Each load takes a new version number. It is later compared with the current counter,
            // so a load that a newer one has overtaken can drop its result.
            var loadVersion = Interlocked.Increment(ref _weeklyUsageLoadVersion);
            // Ensure local persisted sessions are flushed to the API before we query stats.
            await SyncSessionsBeforeUsageReadAsync();

            var usageFamilyId = await ResolveUsageFamilyIdAsync(child.UserId);
            var policyDay = await ResolvePolicyDayContextAsync(usageFamilyId);
            // The family's policy day sets _familyToday, which can differ from the device's local
            // day.
            _familyToday = policyDay.TodayDate.DayOfWeek;

            // Fetch the full 7-day window first; today's game usage is only read
            // when there are daily summaries to merge it into.
            var weeklyFetch = await TryGetLast7DaysStatisticsSafelyAsync(child.UserId, usageFamilyId);
            var weeklyDailySummaries = weeklyFetch.Summaries;

            List<string> labels;
            List<double> screenTimeHours;
            List<double> gameTimeHours;
            // There are three sources, in order: fresh summaries merged with today's game usage,
            // the child's last-known weekly points, then an empty week from MapUsageToWeekDays.
            if (weeklyDailySummaries != null && weeklyDailySummaries.Count > 0)
            {
                var usageResult = await GetTodayUsageResultAsync(child.UserId, "GameTime", usageFamilyId);
                var effectiveTodayGameUsage = ResolveWeeklyTodayGameUsage(
                    child.UserId, usageResult, expectedLoadVersion);

                (labels, screenTimeHours, gameTimeHours) =
                    MapUsage.MapUsageToWeekDays(
                        weeklyDailySummaries.Select(ds => new UsageDTO(
                            GetEffectiveWeeklyGameMinutes(ds, effectiveTodayGameUsage, policyDay.TodayDate),
                            GetEffectiveWeeklyScreenMinutes(ds),
                            ds.Date.ToString("yyyy-MM-dd")
                        )).ToList());

                // Game hours are reconciled with cached values, and the call is told whether
                // today's game read succeeded.
                MergeWeeklyGameWithCache(child.UserId, labels, gameTimeHours, effectiveTodayGameUsage.IsSuccess, policyDay.DayOfWeekName);
            }
            else if (_lastKnownWeeklyPointsByChild.TryGetValue(child.UserId, out var cachedWeekly) && cachedWeekly.Count > 0)
            {
                // Use last-known weekly data rather than zeros so the chart stays stable.
                labels = cachedWeekly.Select(p => p.DayLabel).ToList();
                // Cached points already carry shortened labels, so they pass straight through.
                screenTimeHours = cachedWeekly.Select(p => p.ScreenTimeHours).ToList();
                gameTimeHours = cachedWeekly.Select(p => p.GameTimeHours).ToList();
            }
            else
            {
                (labels, screenTimeHours, gameTimeHours) = MapUsage.MapUsageToWeekDays(new List<UsageDTO>());
            }

            // Receives the expected version, this load's version and the current counter. When it
            // declines, nothing is written to the chart, cache, error or snapshot.
            if (!ShouldApplyLoadResult(
                    expectedLoadVersion,
                    loadVersion,
                    _weeklyUsageLoadVersion))
            {
                return;
            }

            // Zip stops at the shortest of the three lists. Labels are cut to three characters, so
            // "Monday" becomes "Mon", while "Mo" stays as it is.
            var weeklyPoints = labels
                .Zip(screenTimeHours, gameTimeHours)
                .Select(tuple => new WeeklyBarPoint(
                    tuple.First.Length >= 3 ? tuple.First.Substring(0, 3) : tuple.First,
                    tuple.Second,
                    tuple.Third))
                .ToList();

            // Patch individual items in-place so existing chart series objects are mutated
            // (not replaced), which lets LiveCharts animate height changes.
            ReplaceWeeklyBarPoints(weeklyPoints);

            // Remember the last weekly result so a later empty weekly read can fall back to it.
            _lastKnownWeeklyPointsByChild[child.UserId] = weeklyPoints;
            // The module is marked loaded and any earlier error cleared only after a result has
            // actually been applied.
            _hasLoadedWeeklyUsageModule = true;
            WeeklyUsageError = null;
            SaveParentOverviewSnapshot();

            // Selects this child only when none is selected, so a user's choice isn't overridden.
            if (SelectedChild == null)
            {
                SelectedChild = child;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load weekly usage for child {ChildUserId}", child?.UserId);
            // The error message is shown only if this load's expected version still passes the
            // check, so a failure from an overtaken load stays silent.
            if (ShouldApplyLoadResult(expectedLoadVersion))
            {
                WeeklyUsageError = $"Failed to load weekly usage: {ex.Message}";
            }
        }
        finally
        {
            // child is non-null here, because the null case returned before the try.
            EndWeeklyLoad(child.UserId);
        }
    }

    private void UpdateWeeklyAverage()
    {
        var averageMinutes = WeeklyChartScale.AverageMinutes(WeeklyBarPoints);
        // Minutes become hours, so 90 minutes gives 1.5.
        WeeklyAverageHours = averageMinutes / 60.0;
        WeeklyAverageText = WeeklyChartScale.AverageText(averageMinutes);
        // The legend stays empty for averages under one minute, so no "0m" legend is shown.
        WeeklyAverageLegendText = averageMinutes >= 1.0
            ? $"Daily average {ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(averageMinutes))}"
            : string.Empty;
        // Raised here so the today label refreshes together with the average.
        OnPropertyChanged(nameof(TodayDayLabel));
    }

    /// <summary>
    /// Replaces WeeklyBarPoints items in-place (append / index-patch / trim) so that
    /// existing ColumnSeries objects remain alive and LiveCharts can animate changes.
    /// Using Clear() would invalidate all series that are bound to the collection.
    /// </summary>
    private void ReplaceWeeklyBarPoints(IReadOnlyList<WeeklyBarPoint> points)
    {
        // For example, with 5 existing points and 7 new ones, five indexes are patched and two are
        // appended. An index is assigned only when Equals reports a difference, so unchanged bars
        // aren't touched.
        for (int i = 0; i < points.Count; i++)
        {
            if (i >= WeeklyBarPoints.Count)
            {
                WeeklyBarPoints.Add(points[i]);
            }
            else if (!WeeklyBarPoints[i].Equals(points[i]))
            {
                WeeklyBarPoints[i] = points[i];
            }
        }
        // Trims from the end when the new list is shorter.
        while (WeeklyBarPoints.Count > points.Count)
        {
            WeeklyBarPoints.RemoveAt(WeeklyBarPoints.Count - 1);
        }
    }

    /// <summary>
    /// Applies the server-built current-activity module. A module without a status is
    /// ignored, and a non-authoritative module leaves the last good list untouched, so a
    /// stale "Now" view stays filled instead of flashing empty. An empty list shows
    /// the "not playing anything" state.
    /// </summary>
    internal void ApplyCurrentActivity(OverviewModuleDTO<List<OverviewChildActivityDTO>> module)
    {
        // A module without a status changes nothing, and the card's visibility isn't set either.
        if (string.IsNullOrEmpty(module.Status))
        {
            return;
        }

        ShowCurrentActivityCard = true;
        if (!module.IsAuthoritative)
        {
            // A failure is shown only when there is nothing already on screen to keep.
            CurrentActivityFailed = module.IsFailed && CurrentActivityItems.Count == 0;
            return;
        }

        CurrentActivityFailed = false;
        // Children are looked up ignoring case, so server ids with different casing still match.
        var localByUserId = _children.ToDictionary(child => child.UserId, StringComparer.OrdinalIgnoreCase);
        var replacements = new List<CurrentActivityItem>();
        foreach (var activity in module.Data ?? new())
        {
            // Activities for children not in the local roster are skipped.
            if (!localByUserId.TryGetValue(activity.ChildUserId, out var local))
            {
                continue;
            }

            // An existing item is reused and updated in place, so bound UI elements keep their
            // object. A new item is created only for children not yet shown.
            var item = CurrentActivityItems.FirstOrDefault(existing =>
                string.Equals(existing.ChildUserId, activity.ChildUserId, StringComparison.OrdinalIgnoreCase))
                ?? new CurrentActivityItem { ChildUserId = activity.ChildUserId };
            item.ChildName = local.Name;
            item.ProfilePictureUrl = local.ProfilePictureUrl ?? string.Empty;
            item.DataAsOfUtc = module.DataAsOfUtc;
            item.State = CurrentActivityItem.ParseState(activity.State);
            item.CurrentAppOrGame = activity.AppName;
            item.IsGaming = activity.IsGame;
            item.SinceUtc = activity.SinceUtc;
            item.LastSeenUtc = activity.LastSeenUtc;
            item.IsOnBreak = activity.IsOnBreak;
            item.BreakTitle = activity.BreakTitle;
            item.BreakEndsAtUtc = activity.BreakEndsAtUtc;
            item.BreakGamesOnly = activity.BreakGamesOnly;
            item.Restriction = CurrentActivityItem.ParseRestriction(activity.Restriction);
            replacements.Add(item);
        }

        // Items are ordered by SortRank, then by child name ignoring culture-specific case.
        var ordered = replacements
            .OrderBy(item => item.SortRank)
            .ThenBy(item => item.ChildName, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        // Items are removed back to front, so the remaining indexes stay valid during removal.
        for (var index = CurrentActivityItems.Count - 1; index >= 0; index--)
        {
            if (!ordered.Contains(CurrentActivityItems[index]))
            {
                CurrentActivityItems.RemoveAt(index);
            }
        }

        // Each ordered item is then inserted or moved into position. For example, [B, A] with A
        // ranked first becomes [A, B] through one Move, with no remove and re-add.
        for (var index = 0; index < ordered.Count; index++)
        {
            var existingIndex = CurrentActivityItems.IndexOf(ordered[index]);
            if (existingIndex < 0)
            {
                CurrentActivityItems.Insert(index, ordered[index]);
            }
            else if (existingIndex != index)
            {
                CurrentActivityItems.Move(existingIndex, index);
            }
        }

        HasCurrentActivity = CurrentActivityItems.Count > 0;
    }

    /// <summary>
    /// Clears the Now view, resets its failure marker and hides the card, without
    /// changing the weekly chart's cached data.
    /// </summary>
    private void ClearCurrentActivity()
    {
        // Only the Now collection and its flags are reset, not the weekly cache.
        CurrentActivityItems.Clear();
        HasCurrentActivity = false;
        CurrentActivityFailed = false;
        ShowCurrentActivityCard = false;
    }

    /// <summary>
    /// Merges incoming requests into PendingRequests by RequestId while leaving cards whose
    /// IsPending is false in place, so they are neither replaced nor reordered.
    /// </summary>
    private void ReplacePendingRequests(IReadOnlyList<PendingRequestCard> requests)
    {
        for (var i = 0; i < requests.Count; i++)
        {
            var request = requests[i];
            var existingIndex = FindPendingRequestIndex(request.RequestId);

            if (existingIndex < 0)
            {
                // A request not yet shown is inserted at its position in the incoming list.
                PendingRequests.Insert(i, request);
                continue;
            }

            // A card no longer pending keeps its current object and slot, and the incoming copy is
            // ignored.
            if (!PendingRequests[existingIndex].IsPending)
            {
                continue;
            }

            if (existingIndex != i)
            {
                // A pending card at the wrong index is moved by removing and reinserting the
                // incoming instance.
                PendingRequests.RemoveAt(existingIndex);
                PendingRequests.Insert(i, request);
            }
            else
            {
                PendingRequests[i] = request;
            }
        }

        // This second pass runs back to front and removes only pending cards missing from the
        // incoming list. Non-pending cards stay until removed elsewhere.
        for (var index = PendingRequests.Count - 1; index >= 0; index--)
        {
            if (!PendingRequests[index].IsPending)
            {
                continue;
            }

            if (!requests.Any(request => request.RequestId == PendingRequests[index].RequestId))
            {
                PendingRequests.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// The request area counts as having content while either a pending card or an outcome card
    /// exists.
    /// </summary>
    public bool HasRequestCards => PendingRequests.Count > 0 || PendingRequestOutcomes.Count > 0;
}
