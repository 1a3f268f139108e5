/*
 * Turns a parent overview response into view-model state and refreshes that state on demand.
 * ApplyParentOverviewResponse sets the family identity first and then handles each module of the
 * parent DTO. A module is applied only when it is available or disabled, and some modules also
 * record an error code when they failed or timed out. The children module runs first because it
 * rebuilds _children and FamilyMemberCards, and the later modules look children up in those
 * collections. RefreshParentOverviewAsync lets only one refresh run at a time by means of an
 * interlocked flag. It either reloads through the snapshot coordinator or fetches each module
 * separately, running those fetches in parallel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.ViewModels;

/// <summary>
/// ViewModel for the Overview page, providing family member management and dashboard data.
/// </summary>
public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// Modules that are neither available nor disabled are skipped, so the state they would set
    /// keeps its previous values.
    /// </summary>
    private void ApplyParentOverviewResponse(
        OverviewResponseDTO response,
        ParentOverviewDTO parent,
        Guid familyId,
        FamilyRole role,
        string? requestedChildUserId,
        DateOnly policyToday)
    {
        _currentFamilyId = response.ActiveFamily.FamilyId;
        FamilyName = FamilyDisplayNames.FormatFamilyTitle(response.ActiveFamily.Name);
        HasFamily = true;
        CurrentDate = FormatDisplayDate(DateTime.Now);
        // Members starts out as the current _children list and is pointed at the new list below
        // when the children module is applied.
        _currentFamilyData = new FamilyData
        {
            Id = familyId,
            FamilyName = response.ActiveFamily.Name,
            CurrentUserRole = role,
            Members = _children
        };
        // None of these properties is assigned here, so they are raised explicitly and bound
        // controls re-read them after the new role and family data are in place.
        OnPropertyChanged(nameof(CanUpdateRoles));
        OnPropertyChanged(nameof(CanRemoveMembers));
        OnPropertyChanged(nameof(HasMemberManagementPermissions));
        OnPropertyChanged(nameof(CanRefreshParentOverview));

        if (IsAuthoritative(parent.Children))
        {
            // A null Data is treated as an empty list, so an applied module with no data clears
            // the children, the cards and the selection.
            var children = parent.Children.Data ?? [];
            var childMembers = children
                .Select(item => new FamilyMember
                {
                    UserId = item.Child.UserId,
                    Name = item.Child.Name,
                    Email = item.Child.Email,
                    Role = FamilyRole.Child,
                    ProfilePictureUrl = item.Child.ProfilePictureUrl ?? string.Empty,
                })
                .ToList();
            _children = childMembers;
            _currentFamilyData.Members = childMembers;

            Children.Clear();
            foreach (var child in childMembers)
                Children.Add(child);

            // Zip pairs each DTO with the FamilyMember built from it at the same position, so the
            // counts always match. The response minutes, the existing card's minutes and usage
            // day, and the weekly figure for today all go to ResolveRetainedTodayUsageMinutes,
            // which picks the value the card shows.
            var memberCards = children
                .Zip(childMembers, (item, child) =>
                {
                    var weeklyToday = GetWeeklyTodayUsageMinutes(parent, child.UserId, policyToday);
                    var existingCard = FindExistingFamilyMemberCard(child.UserId);
                    var resolvedScreenMinutes = ResolveRetainedTodayUsageMinutes(
                        item.TodayUsage.ScreenTimeMinutes,
                        existingCard?.ScreenUsageMinutes ?? 0,
                        existingCard?.UsageDay,
                        weeklyToday.ScreenMinutes,
                        policyToday);
                    var resolvedGameMinutes = ResolveRetainedTodayUsageMinutes(
                        item.TodayUsage.GameTimeMinutes,
                        existingCard?.GameUsageMinutes ?? 0,
                        existingCard?.UsageDay,
                        weeklyToday.GameMinutes,
                        policyToday);

                    // A disabled limit becomes 0, and an enabled limit is clamped at zero, so a
                    // ResolvedMinutes of -5 becomes 0.
                    return FamilyMemberCard.Create(
                        child,
                        resolvedScreenMinutes,
                        item.ScreenTimeLimit.IsEnabled
                            ? Math.Max(0, item.ScreenTimeLimit.ResolvedMinutes)
                            : 0,
                        resolvedGameMinutes,
                        item.GameTimeLimit.IsEnabled
                            ? Math.Max(0, item.GameTimeLimit.ResolvedMinutes)
                            : 0,
                        policyToday);
                })
                .ToList();

            ReplaceFamilyMemberCards(memberCards);
            HasFamilyMembers = memberCards.Count > 0;
            _hasLoadedFamilyMembersModule = true;
            IsFamilyMembersLoading = false;

            // Selection order is the requested id, then the currently selected child, then the
            // first child, with ids compared case-insensitively. When there are no children,
            // SelectedChild becomes null.
            var selectedChild = childMembers.FirstOrDefault(child =>
                    string.Equals(child.UserId, requestedChildUserId, StringComparison.OrdinalIgnoreCase))
                ?? childMembers.FirstOrDefault(child =>
                    string.Equals(child.UserId, SelectedChild?.UserId, StringComparison.OrdinalIgnoreCase))
                ?? childMembers.FirstOrDefault();
            // The flag is true only while this assignment runs, so any handler that reads it sees
            // the change as coming from applying the response.
            _suppressSelectedChildAutoLoad = true;
            SelectedChild = selectedChild;
            _suppressSelectedChildAutoLoad = false;
        }

        if (IsAuthoritative(parent.PendingTimeExtensionRequests))
        {
            // Keys ignore case. This is the freshly built list when the children module was
            // applied, and the earlier list otherwise.
            var childrenById = _children.ToDictionary(
                child => child.UserId,
                StringComparer.OrdinalIgnoreCase);
            var requests = (parent.PendingTimeExtensionRequests.Data ?? [])
                .Select(request =>
                {
                    // When no child matches, child stays null and the card falls back to the raw
                    // ChildUserId as its name and to no picture.
                    childrenById.TryGetValue(request.ChildUserId, out var child);
                    // Each overview request is copied into the TimeExtensionRequestDTO shape that
                    // FromDTO takes, with CreatedAtUtc and RespondedAtUtc mapped to CreatedAt and
                    // RespondedAt.
                    return PendingRequestCard.FromDTO(
                        new AlriTra.Core.Services.DTO.V2.TimeExtensionRequests.TimeExtensionRequestDTO
                        {
                            RequestId = request.RequestId,
                            ChildUserId = request.ChildUserId,
                            FamilyId = request.FamilyId,
                            LimitType = request.LimitType,
                            RequestedMinutes = request.RequestedMinutes,
                            ApprovedMinutes = request.ApprovedMinutes,
                            Reason = request.Reason,
                            RequestedScope = request.RequestedScope,
                            Status = request.Status,
                            CreatedAt = request.CreatedAtUtc,
                            RespondedAt = request.RespondedAtUtc,
                        },
                        child?.Name ?? request.ChildUserId,
                        child?.ProfilePictureUrl);
                })
                .ToList();
            ReplacePendingRequests(requests);
            UpdatePendingRequestMetrics();
            _hasLoadedPendingRequestsModule = true;
            IsPendingRequestsLoading = false;
            PendingRequestsError = null;
        }
        else if (IsFailed(parent.PendingTimeExtensionRequests))
        {
            // On failure or timeout only the error code is stored, and the request cards already
            // shown stay as they were.
            PendingRequestsError = parent.PendingTimeExtensionRequests.ErrorCode;
        }

        ApplyCurrentActivity(parent.CurrentActivity);

        if (IsAuthoritative(parent.PendingQuestApprovals))
        {
            // Counts are keyed by child id with case ignored. A card without an entry gets 0, and
            // every card's count is also remembered in _lastKnownPendingQuestCountsByChild.
            var pendingByChild = (parent.PendingQuestApprovals.Data ?? [])
                .ToDictionary(item => item.ChildUserId, item => item.PendingCount, StringComparer.OrdinalIgnoreCase);
            foreach (var card in FamilyMemberCards)
            {
                card.PendingQuestApprovalCount = pendingByChild.GetValueOrDefault(card.UserId, 0);
                _lastKnownPendingQuestCountsByChild[card.UserId] = card.PendingQuestApprovalCount;
            }

            // Triage items are rebuilt only after every card holds its new quest count.
            RebuildTriageItems();
        }

        // Called unconditionally because ApplyTimeBankPauses checks the module status itself.
        ApplyTimeBankPauses(parent.TimeBankPauses);

        if (IsAuthoritative(parent.FamilyIndicators))
        {
            var indicatorByChild = (parent.FamilyIndicators.Data ?? [])
                .ToDictionary(item => item.ChildUserId, StringComparer.OrdinalIgnoreCase);
            foreach (var card in FamilyMemberCards)
            {
                if (indicatorByChild.TryGetValue(card.UserId, out var indicator))
                {
                    // A child counts as active elsewhere only when the indicator says it is not
                    // active in this family, and only then is the other family's name shown.
                    card.IsActiveInOtherFamily = !indicator.IsActiveInCurrentFamily;
                    card.ActiveFamilyName = card.IsActiveInOtherFamily ? indicator.ActiveFamilyName : string.Empty;
                }
                else
                {
                    // A child with no indicator entry has both values reset instead of keeping old
                    // ones.
                    card.IsActiveInOtherFamily = false;
                    card.ActiveFamilyName = string.Empty;
                }
            }
        }

        ApplyWeeklySummaries(parent.WeeklySummaries);

        if (IsAuthoritative(parent.SelectedChildWeeklyUsage))
        {
            // Weekly data is applied only when no child was requested or the data belongs to the
            // requested or current child. The module is still marked loaded even when the data is
            // discarded.
            if (parent.SelectedChildWeeklyUsage.Data is { } weekly
                && (string.IsNullOrWhiteSpace(requestedChildUserId)
                    || string.Equals(weekly.ChildUserId, requestedChildUserId, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(weekly.ChildUserId, SelectedChild?.UserId, StringComparison.OrdinalIgnoreCase)))
            {
                ApplyWeeklyOverviewUsage(weekly);
            }

            _hasLoadedWeeklyUsageModule = true;
            IsWeeklyUsageLoading = false;
            WeeklyUsageError = null;
        }
        else if (IsFailed(parent.SelectedChildWeeklyUsage))
        {
            WeeklyUsageError = parent.SelectedChildWeeklyUsage.ErrorCode;
        }
    }

    /// <summary>
    /// A null or empty Status passes the guard, while any other status that is neither available
    /// nor disabled returns early. When the module is not available, pausedByChild stays empty and
    /// every card is set to unpaused.
    /// </summary>
    internal void ApplyTimeBankPauses(OverviewModuleDTO<List<OverviewTimeBankPauseDTO>> module)
    {
        if (!string.IsNullOrEmpty(module.Status) && !IsAuthoritative(module))
            return;

        var pausedByChild = new Dictionary<string, OverviewTimeBankPauseDTO>(StringComparer.OrdinalIgnoreCase);
        if (module.IsAvailable)
        {
            foreach (var entry in module.Data ?? [])
            {
                // Entries that are not paused or have no child id are skipped. A later entry for
                // the same id, compared case-insensitively, overwrites an earlier one.
                if (!entry.IsPaused || string.IsNullOrWhiteSpace(entry.ChildUserId))
                    continue;

                pausedByChild[entry.ChildUserId] = entry;
            }
        }

        foreach (var card in FamilyMemberCards)
        {
            if (pausedByChild.TryGetValue(card.UserId, out var pause))
                card.ApplyTimeBankPause(true, pause.PausedThroughDate);
            else
                card.ApplyTimeBankPause(false, null);
        }
    }

    private void ApplyWeeklyOverviewUsage(OverviewWeeklyUsageDTO weekly)
    {
        // Each day becomes a UsageDTO built from its effective game and screen minutes before
        // being mapped onto weekdays. A null weekly or a null Days list gives empty input.
        var (dayNames, gameMinutes, screenTimeMinutes) = Helpers.LiveChart.MapUsage.MapUsageToWeekDays((weekly?.Days ?? [])
            .Select(day => new UsageDTO(
                UsageEffectiveTime.GetEffectiveGameMinutes(day),
                UsageEffectiveTime.GetEffectiveScreenMinutes(day),
                day.Date))
            .ToList());

        // The three-way Zip stops at the shortest sequence. Day names are cut to three characters,
        // so "Monday" becomes "Mon", and shorter names are kept whole.
        var weeklyPoints = dayNames
            .Zip(gameMinutes, screenTimeMinutes)
            .Select(tuple => new WeeklyBarPoint(
                tuple.Item1.Length >= 3 ? tuple.Item1[..3] : tuple.Item1,
                tuple.Item2,
                tuple.Item3))
            .ToList();
        ReplaceWeeklyBarPoints(weeklyPoints);
        // Points are cached per child only when the data carries a child id.
        if (!string.IsNullOrWhiteSpace(weekly?.ChildUserId))
            _lastKnownWeeklyPointsByChild[weekly.ChildUserId] = weeklyPoints;
    }

    /// <summary>
    /// Both available and disabled modules count, so a disabled module also replaces local state,
    /// using its Data and treating null as empty.
    /// </summary>
    private static bool IsAuthoritative<T>(OverviewModuleDTO<T> module)
    {
        return module.IsAvailable || module.IsDisabled;
    }

    /// <summary>
    /// Only "failed" and "timedOut" count, compared case-insensitively. Any other status neither
    /// applies data nor sets an error.
    /// </summary>
    private static bool IsFailed<T>(OverviewModuleDTO<T> module)
    {
        return string.Equals(module.Status, "failed", StringComparison.OrdinalIgnoreCase)
            || string.Equals(module.Status, "timedOut", StringComparison.OrdinalIgnoreCase);
    }

    private static FamilyRole ParseOverviewRole(string role)
    {
        // Case is ignored by upper-casing with the invariant culture, and any unrecognised value
        // maps to Other.
        return role.ToUpperInvariant() switch
        {
            "PARENT" => FamilyRole.Parent,
            "FAMILYADMIN" => FamilyRole.FamilyAdmin,
            "CHILD" => FamilyRole.Child,
            _ => FamilyRole.Other,
        };
    }

    public void OnNavigatedFrom()
    {
        // A volatile write makes the cleared page flag visible to other threads, and any load
        // already in progress is cancelled.
        Volatile.Write(ref _isPageSelected, 0);
        _overviewLoadCancellation?.Cancel();
    }

    public async Task RefreshParentOverviewAsync()
    {
        // Because && binds tighter than ||, this returns when a load is running, or when there is
        // no coordinator and refreshing is not allowed, there is no family id or there are no
        // children. With a coordinator, only IsLoading blocks the refresh.
        if (IsLoading || _overviewSnapshotCoordinator == null && (!CanRefreshParentOverview
            || string.IsNullOrWhiteSpace(_currentFamilyId)
            || _children.Count == 0))
            return;

        // Exchange returns the previous value, so a second caller arriving mid-refresh sees 1 and
        // leaves. The flag is reset in the finally block.
        if (Interlocked.Exchange(ref _overviewRefreshInProgress, 1) != 0)
            return;

        // A new load version is taken and passed to the loads below.
        var loadVersion = Interlocked.Increment(ref _navigationLoadVersion);
        _sessionsSyncedForCurrentLoad = false;
        try
        {
            if (_overviewSnapshotCoordinator != null)
            {
                var partitionKey = CachePartition.BuildRetentionKey(_userInfoStorageService);
                var requestedChildUserId = SelectedChild?.UserId;
                var cancellationToken = BeginOverviewLoad();
                // The coordinator path forces a refresh and does not require the selected child to
                // match. Rendering is marked and the snapshot saved only when loading succeeded.
                var loaded = await LoadParentOverviewSnapshotAsync(
                    loadVersion,
                    partitionKey,
                    requestedChildUserId,
                    cancellationToken,
                    requireSelectedChildMatch: false,
                    forceRefresh: true);
                if (loaded)
                {
                    _hasRenderedContent = true;
                    _retention.MarkRendered(partitionKey);
                    _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                    SaveParentOverviewSnapshot();
                }
                return;
            }

            // Copying _children gives the loads below a fixed list even if _children is replaced
            // while they run.
            var children = _children.ToList();
            await LoadFamilyMemberCardsAsync(children, loadVersion);
            var selectedChild = ResolveSelectedChildForRender(children);
            if (selectedChild is not null && SelectedChild?.UserId != selectedChild.UserId)
            {
                _suppressSelectedChildAutoLoad = true;
                SelectedChild = selectedChild;
                _suppressSelectedChildAutoLoad = false;
            }

            // The four module loads run concurrently. An exception from them is logged as a
            // warning, and the in-progress flag is cleared regardless.
            await Task.WhenAll(
                LoadPendingRequestsAsync(children),
                LoadPendingQuestApprovalsAsync(children),
                LoadActiveFamilyIndicatorsAsync(children),
                LoadWeeklyUsageAsync(selectedChild, loadVersion));
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to refresh Overview page usage data.");
        }
        finally
        {
            Interlocked.Exchange(ref _overviewRefreshInProgress, 0);
        }
    }

    private async Task LoadPendingRequestsAsync(List<FamilyMember> children)
    {
        try
        {
            // One query runs per child for "Pending" requests with 200 as the last argument, and
            // the results are flattened in child order. If any query throws, WhenAll throws,
            // nothing is replaced and the error message is set instead.
            var requestTasks = children.Select(async child =>
            {
                var requests = await _requestMoreTimeService.GetRequestsAsync(child.UserId, _currentFamilyId, "Pending", 200);
                return requests
                    .Select(dto => PendingRequestCard.FromDTO(dto, child.Name, child.ProfilePictureUrl))
                    .ToList();
            });
            var responses = await Task.WhenAll(requestTasks);
            var allCards = responses.SelectMany(cards => cards).ToList();

            ReplacePendingRequests(allCards);
            UpdatePendingRequestMetrics();
            // Scope availability is loaded for the cards that were just shown, before the module
            // is marked loaded and the snapshot is saved.
            await LoadScopeAvailabilityAsync(allCards);
            _hasLoadedPendingRequestsModule = true;
            PendingRequestsError = null;
            SaveParentOverviewSnapshot();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load pending requests");
            PendingRequestsError = $"Failed to load pending requests: {ex.Message}";
        }
    }
}
