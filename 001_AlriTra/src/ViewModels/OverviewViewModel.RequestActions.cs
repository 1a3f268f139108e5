/*
 * Part of the overview view model: parent actions on pending time-extension requests, plus helpers
 * that work out a child's usage for today and for the week. Approve, deny and modify each call the
 * request service first, then show the outcome in the list on the UI thread, send a
 * TimeRequestActionedMessage, refresh the unread badge and finally remove the request. Today's
 * game minutes are chosen from the today result, the daily summary or a per-child cache of last
 * known values. Weekly loads are guarded by a locked per-child set, and load results are dropped
 * when their version numbers are stale. The file also has navigation commands, a full reset for
 * the no-family state and member renaming.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Helpers;
using AlriTra.Messages;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace AlriTra.ViewModels;

/// <summary>
/// ViewModel for Overview page.
/// </summary>
public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// Returns (0, 0) unless the parent's weekly usage passes IsAuthoritative, has data and belongs
    /// to the same child, with the child id compared case-insensitively.
    /// </summary>
    private static (double ScreenMinutes, double GameMinutes) GetWeeklyTodayUsageMinutes(ParentOverviewDTO parent, string childUserId, DateOnly today)
    {
        if (!IsAuthoritative<OverviewWeeklyUsageDTO>(parent.SelectedChildWeeklyUsage)
            || parent.SelectedChildWeeklyUsage.Data is not { } weeklyUsage
            || !string.Equals(weeklyUsage.ChildUserId, childUserId, StringComparison.OrdinalIgnoreCase))
        {
            return (0, 0);
        }

        // The fast path is an exact match on a "yyyy-MM-dd" key. The fallback parses each day's
        // Date with DateTime.TryParse and compares only the date part, so entries with another
        // date format or a time part can still match.
        string todayKey = today.ToString("yyyy-MM-dd");
        var todayUsage = weeklyUsage.Days.FirstOrDefault(candidate => string.Equals(candidate.Date, todayKey, StringComparison.Ordinal))
            ?? weeklyUsage.Days.FirstOrDefault(candidate => DateTime.TryParse(candidate.Date, out var parsedDate) && DateOnly.FromDateTime(parsedDate) == today);
        if (todayUsage is null)
        {
            return (0, 0);
        }

        return (UsageEffectiveTime.GetEffectiveScreenMinutes(todayUsage), UsageEffectiveTime.GetEffectiveGameMinutes(todayUsage));
    }

    /// <summary>
    /// Copies every display field onto an existing card instead of replacing it, so the card object
    /// already held in the collection stays the same instance. RefreshCompactTexts runs last so the
    /// compact texts are rebuilt from the copied values.
    /// </summary>
    private static void UpdateFamilyMemberCard(FamilyMemberCard target, FamilyMemberCard source)
    {
        target.Name = source.Name;
        target.Role = source.Role;
        target.Member = source.Member;
        target.ProfilePictureUrl = source.ProfilePictureUrl;
        target.ScreenTimeProgress = source.ScreenTimeProgress;
        target.ScreenTimeText = source.ScreenTimeText;
        target.HasScreenTimeLimit = source.HasScreenTimeLimit;
        target.ScreenUsageMinutes = source.ScreenUsageMinutes;
        target.GameTimeProgress = source.GameTimeProgress;
        target.GameTimeText = source.GameTimeText;
        target.HasGameTimeLimit = source.HasGameTimeLimit;
        target.GameUsageMinutes = source.GameUsageMinutes;
        target.ScreenLimitMinutes = source.ScreenLimitMinutes;
        target.GameLimitMinutes = source.GameLimitMinutes;
        target.UsageDay = source.UsageDay;
        target.RefreshCompactTexts();
    }

    /// <summary>
    /// Only Scope is set on the DTO here, unlike ModifyRequest, which also sends ApprovedMinutes.
    /// If the service call throws, none of the UI updates, messages or removal happen.
    /// </summary>
    [RelayCommand]
    private async Task ApproveRequest(PendingRequestCard request)
    {
        try
        {
            var approveDto = new ApproveTimeExtensionRequestDTO { Scope = request.EffectiveGrantScope };
            await _requestMoreTimeService.ApproveAsync(request.ChildUserId, request.RequestId, approveDto);
            // The outcome is shown in the list before the card refresh and the removal, so the
            // approved state is visible while those later steps run.
            await RunOnUiThreadAsync(() => ShowRequestOutcomeInList(request, PendingRequestCardState.Approved, null));
            await RefreshFamilyMemberCardAsync(request.ChildUserId);
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(request.RequestId, request.ChildUserId, "Approved", null));
            await BroadcastUnreadCountAfterActionAsync();
            RemoveRequestAfterOutcomeAsync(request);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to approve request {RequestId}", request.RequestId);
            PendingRequestsError = $"Failed to approve request: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task DenyRequest(PendingRequestCard request)
    {
        try
        {
            await _requestMoreTimeService.DenyAsync(request.ChildUserId, request.RequestId);
            await RunOnUiThreadAsync(() => ShowRequestOutcomeInList(request, PendingRequestCardState.Denied, null));
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(request.RequestId, request.ChildUserId, "Denied", null));
            await BroadcastUnreadCountAfterActionAsync();
            RemoveRequestAfterOutcomeAsync(request);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to deny request {RequestId}", request.RequestId);
            PendingRequestsError = $"Failed to deny request: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task ModifyRequest((PendingRequestCard Request, int MinutesToGrant) param)
    {
        try
        {
            var approveDto = new ApproveTimeExtensionRequestDTO { ApprovedMinutes = param.MinutesToGrant, Scope = param.Request.EffectiveGrantScope };
            await _requestMoreTimeService.ApproveAsync(param.Request.ChildUserId, param.Request.RequestId, approveDto);
            await RunOnUiThreadAsync(() => ShowRequestOutcomeInList(param.Request, PendingRequestCardState.Approved, param.MinutesToGrant));
            await RefreshFamilyMemberCardAsync(param.Request.ChildUserId);
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(param.Request.RequestId, param.Request.ChildUserId, "Modified", param.MinutesToGrant));
            await BroadcastUnreadCountAfterActionAsync();
            RemoveRequestAfterOutcomeAsync(param.Request);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to modify request {RequestId}", param.Request.RequestId);
            PendingRequestsError = $"Failed to modify request: {ex.Message}";
        }
    }

    /// <summary>
    /// Does nothing when no badge service is present. After the refresh, the new UnreadCount is
    /// broadcast. Failures are only logged, so the request action that called this is not reported
    /// as failed.
    /// </summary>
    private async Task BroadcastUnreadCountAfterActionAsync()
    {
        try
        {
            if (_notificationBadgeService != null)
            {
                await _notificationBadgeService.RefreshUnreadCountAsync();
                WeakReferenceMessenger.Default.Send(new NotificationCountChangedMessage(_notificationBadgeService.UnreadCount));
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to refresh unread notification count after time-request action.");
        }
    }

    /// <summary>
    /// Runs a session sync at most once per load. The flag is set in finally, so even a failed sync
    /// is not retried by later calls in the same load.
    /// </summary>
    private async Task SyncSessionsBeforeUsageReadAsync()
    {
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
            _logger.LogWarning(ex, "Session sync failed before loading overview usage data.");
        }
        finally
        {
            _sessionsSyncedForCurrentLoad = true;
        }
    }

    /// <summary>
    /// Forbidden, cancellation and any other failure all return (null, false) and differ only in
    /// their debug log message. Cancellation is reported as a failed result rather than rethrown.
    /// </summary>
    private async Task<TryDailySummariesResult> TryGetLast7DaysStatisticsSafelyAsync(string childUserId, string? familyId)
    {
        try
        {
            var summaries = await _usageServiceV2.GetLast7DaysStatisticsAsync(childUserId, familyId);
            return new TryDailySummariesResult(summaries, true);
        }
        catch (RequestException accessEx) when (accessEx.HttpStatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            _logger.LogDebug(accessEx, "Skipping weekly statistics for child {ChildUserId}: forbidden.", childUserId);
            return new TryDailySummariesResult(null, false);
        }
        catch (OperationCanceledException cancellationEx)
        {
            _logger.LogDebug(cancellationEx, "Weekly statistics cancelled for child {ChildUserId}.", childUserId);
            return new TryDailySummariesResult(null, false);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Weekly statistics failed for child {ChildUserId}.", childUserId);
            return new TryDailySummariesResult(null, false);
        }
    }

    /// <summary>
    /// Picks today's game minutes in priority order and updates the per-child cache. When the today
    /// result succeeded, the order is: a positive today value, then a positive daily summary, then
    /// a positive cached value (the cache is not rewritten), then 0, which is also cached. Example:
    /// today 0, summary 42 gives 42, and 42 is cached. When the today result failed, a positive
    /// summary wins, then any cached value (even 0), then the fallback.
    /// </summary>
    private double ResolveTodayGameUsageMinutes(string childUserId, DailySummaryDTO? dailyStats, TryUsageResult todayGameUsage)
    {
        // Negative summary totals are clamped to 0, so only a positive summary can win below.
        double fallback = dailyStats != null ? Math.Max(0, dailyStats.TotalGameTime.TotalMinutes) : 0;
        bool hasDailySummary = dailyStats != null;

        if (todayGameUsage.IsSuccess)
        {
            double summaryGameMinutes = todayGameUsage.Minutes ?? 0;
            if (summaryGameMinutes > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = summaryGameMinutes;
                _logger.LogDebug(
                    "Resolved game usage from today endpoint for child {ChildUserId}: {Minutes} min",
                    childUserId,
                    summaryGameMinutes);
                return summaryGameMinutes;
            }

            if (hasDailySummary && fallback > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = fallback;
                _logger.LogDebug(
                    "Retained game usage from daily stats for child {ChildUserId}: {Minutes} min after zero today value",
                    childUserId,
                    fallback);
                return fallback;
            }

            if (_lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var cachedZeroRefresh) && cachedZeroRefresh > 0)
            {
                _logger.LogDebug(
                    "Kept cached game usage for child {ChildUserId}: {Minutes} min after zero today value",
                    childUserId,
                    cachedZeroRefresh);
                return cachedZeroRefresh;
            }

            _lastKnownTodayGameUsageMinutesByChild[childUserId] = 0;
            _logger.LogDebug("Set game usage to zero for child {ChildUserId}; no stronger non-zero source available", childUserId);
            return 0;
        }

        if (hasDailySummary && fallback > 0)
        {
            _lastKnownTodayGameUsageMinutesByChild[childUserId] = fallback;
            return fallback;
        }

        // Reached only when the summary was missing or not positive, so without a cached value
        // this returns 0.
        return _lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var cachedNonZero)
            ? cachedNonZero
            : fallback;
    }

    private static double GetEffectiveWeeklyScreenMinutes(DailySummaryDTO summary)
        => UsageEffectiveTime.GetEffectiveScreenMinutes(summary);

    /// <summary>
    /// Days other than the policy day use the summary's effective game minutes. On the policy day a
    /// successful today result replaces them, and a null Minutes counts as 0.
    /// </summary>
    private static double GetEffectiveWeeklyGameMinutes(DailySummaryDTO summary, TryUsageResult todayGameUsage, DateOnly policyToday)
    {
        var last7Minutes = UsageEffectiveTime.GetEffectiveGameMinutes(summary);
        if (DateOnly.FromDateTime(summary.Date) != policyToday)
        {
            return last7Minutes;
        }

        return todayGameUsage.IsSuccess ? todayGameUsage.Minutes ?? 0 : last7Minutes;
    }

    /// <summary>
    /// Fills in today's weekly game bar from the last cached points. This happens only when a cache
    /// exists, today's value is not authoritative, the current bar is 0 or less and the cached
    /// value is positive.
    /// </summary>
    private void MergeWeeklyGameWithCache(string childUserId, List<string> days, List<double> gameTimeHours, bool hasAuthoritativeTodayGame, string todayDayOfWeekName)
    {
        if (!_lastKnownWeeklyPointsByChild.TryGetValue(childUserId, out var cachedPoints) || cachedPoints.Count == 0)
        {
            return;
        }

        if (hasAuthoritativeTodayGame)
        {
            return;
        }

        // Labels are compared by their first three letters, case-insensitively. For example
        // "Wednesday" becomes "Wed" and matches a day label "Wed". Cached points must carry the
        // same three-letter DayLabel.
        var todayLabel = todayDayOfWeekName.Length >= 3 ? todayDayOfWeekName.Substring(0, 3) : todayDayOfWeekName;
        for (var index = 0; index < days.Count && index < gameTimeHours.Count; index++)
        {
            var dayLabel = days[index].Length >= 3 ? days[index].Substring(0, 3) : days[index];
            if (!string.Equals(dayLabel, todayLabel, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var cachedPoint = cachedPoints.FirstOrDefault(p => string.Equals(p.DayLabel, dayLabel, StringComparison.OrdinalIgnoreCase));
            if (cachedPoint != null && gameTimeHours[index] <= 0 && cachedPoint.GameTimeHours > 0)
            {
                gameTimeHours[index] = cachedPoint.GameTimeHours;
            }
        }
    }

    /// <summary>
    /// HashSet.Add returns false when a load for this child is already in flight, so a second
    /// caller is turned away. Every successful call must be paired with EndWeeklyLoad, or later
    /// loads for that child stay blocked.
    /// </summary>
    private bool TryBeginWeeklyLoad(string childUserId)
    {
        lock (_weeklyLoadsLock)
        {
            return _weeklyLoadsInFlight.Add(childUserId);
        }
    }

    private void EndWeeklyLoad(string childUserId)
    {
        lock (_weeklyLoadsLock)
        {
            _weeklyLoadsInFlight.Remove(childUserId);
        }
    }

    /// <summary>
    /// A result is stale when its expected version differs from the current navigation version, or
    /// when its local version differs from the latest one. Example: expected 3 against current 4
    /// gives false. Passing null skips that check.
    /// </summary>
    private bool ShouldApplyLoadResult(int? expectedLoadVersion, int? localLoadVersion = null, int? latestLoadVersion = null)
    {
        if (expectedLoadVersion.HasValue && expectedLoadVersion.Value != _navigationLoadVersion)
        {
            return false;
        }

        if (localLoadVersion.HasValue
            && latestLoadVersion.HasValue
            && localLoadVersion.Value != latestLoadVersion.Value)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps the current selection when a child with the same UserId is still present, otherwise
    /// falls back to the first child. An empty list gives null.
    /// </summary>
    private FamilyMember? ResolveSelectedChildForRender(List<FamilyMember> children)
    {
        if (children.Count == 0)
        {
            return null;
        }

        if (SelectedChild != null)
        {
            var preserved = children.FirstOrDefault(c => c.UserId == SelectedChild.UserId);
            if (preserved != null)
            {
                return preserved;
            }
        }

        return children.First();
    }

    /// <summary>
    /// A failed today result is replaced by the child's latest snapshot only if the snapshot has
    /// positive game minutes and comes from the same load version. When no version is given, any
    /// load version is accepted. Otherwise the failed result is returned unchanged.
    /// </summary>
    private TryUsageResult ResolveWeeklyTodayGameUsage(string childUserId, TryUsageResult todayGameUsage, int? expectedLoadVersion)
    {
        if (todayGameUsage.IsSuccess)
        {
            return todayGameUsage;
        }

        if (_latestChildUsageSnapshotsByChild.TryGetValue(childUserId, out var selectedChildSnapshot)
            && (!expectedLoadVersion.HasValue || selectedChildSnapshot.LoadVersion == expectedLoadVersion.Value)
            && selectedChildSnapshot.GameUsageMinutes > 0)
        {
            _logger.LogDebug(
                "Weekly chart using selected child snapshot for {ChildUserId}: {Minutes} min (load {LoadVersion})",
                childUserId,
                selectedChildSnapshot.GameUsageMinutes,
                selectedChildSnapshot.LoadVersion);
            return new TryUsageResult(selectedChildSnapshot.GameUsageMinutes, true);
        }

        return todayGameUsage;
    }

    /// <summary>
    /// Uses the trusted time provider's UtcNow when one is present, otherwise the system UTC clock.
    /// The day of week is passed on as its enum name.
    /// </summary>
    private async Task<PolicyDayContext> ResolvePolicyDayContextAsync(string familyId)
    {
        var policyDay = await AlriTra.Core.Helpers.Time.FamilyPolicyDayResolver.ResolveAsync(
            _settingsServiceV2,
            familyId,
            _trustedTimeProvider?.UtcNow ?? DateTime.UtcNow,
            _logger);

        return new PolicyDayContext(policyDay.DateKey, policyDay.DayOfWeek.ToString(), policyDay.Date);
    }

    /// <summary>
    /// Passes the card itself as the navigation parameter. Navigation failures are only logged, and
    /// the same pattern is used by the three commands below.
    /// </summary>
    [RelayCommand]
    private void ViewProfile(FamilyMemberCard member)
    {
        try
        {
            _navigationService.NavigateTo(typeof(ChildSummaryViewModel).FullName!, member);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to navigate to profile for {MemberName}", member.Name);
        }
    }

    [RelayCommand]
    private void EditSchedule(FamilyMemberCard member)
    {
        try
        {
            _navigationService.NavigateTo(typeof(ChildScheduleViewModel).FullName!, member);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to navigate to schedule for {MemberName}", member.Name);
        }
    }

    [RelayCommand]
    private void OpenChildControls(FamilyMemberCard member)
    {
        try
        {
            _navigationService.NavigateTo(typeof(ChildControlsViewModel).FullName!, member);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to navigate to controls for {MemberName}", member.Name);
        }
    }

    [RelayCommand]
    private void ReviewQuests(FamilyMemberCard member)
    {
        try
        {
            _navigationService.NavigateTo(typeof(ChildQuestProgressViewModel).FullName!, member);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to navigate to quests for {MemberName}", member.Name);
        }
    }

    /// <summary>
    /// Clears the error state first, then reruns the navigation load with a null parameter.
    /// </summary>
    [RelayCommand]
    private void RetryLoad()
    {
        HasError = false;
        ErrorMessage = null;
        OnNavigatedTo(null);
    }

    [RelayCommand]
    private void NavigateToOnboarding()
    {
        _navigationService.NavigateTo(typeof(OnboardingViewModel).FullName!, null, true);
    }

    /// <summary>
    /// Resets the view model to its no-family state: identifiers, collections, loading flags,
    /// module-loaded flags, the cached parent overview and retention all go back to empty.
    /// </summary>
    private void ApplyNoFamilyState()
    {
        HasFamily = false;
        FamilyName = "Overview";
        CurrentDate = FormatDisplayDate(DateTime.Now);
        HasError = false;
        ErrorMessage = null;
        PendingRequestsError = null;
        WeeklyUsageError = null;
        _currentFamilyId = null;
        _currentFamilyData = null;
        // These computed properties are not assigned here, so change notifications are raised
        // explicitly after the family data is cleared.
        OnPropertyChanged(nameof(CanUpdateRoles));
        OnPropertyChanged(nameof(CanRemoveMembers));
        OnPropertyChanged(nameof(HasMemberManagementPermissions));
        OnPropertyChanged(nameof(CanRefreshParentOverview));
        _children.Clear();
        Children.Clear();
        FamilyMemberCards.Clear();
        PendingRequests.Clear();
        ClearCurrentActivity();
        PendingRequestOutcomes.Clear();
        WeeklyBarPoints.Clear();
        _weeklySummaries = null;
        HasFamilyMembers = false;
        UpdatePendingRequestMetrics();
        SelectedChild = null;
        IsFamilyMembersLoading = false;
        IsPendingRequestsLoading = false;
        IsWeeklyUsageLoading = false;
        _hasLoadedFamilyMembersModule = false;
        _hasLoadedPendingRequestsModule = false;
        _hasLoadedWeeklyUsageModule = false;
        _landingPageCache.ClearParentOverview();
        _hasRenderedContent = false;
        _retention.Reset();
        // Raised last, once every piece of state it may depend on has been cleared.
        OnPropertyChanged(nameof(ShowNoFamilyEmptyState));
    }

    /// <summary>
    /// Does nothing for a null member, a missing family or a blank name. Only _currentFamilyData is
    /// checked, while _currentFamilyId is used with the null-forgiving operator.
    /// </summary>
    [RelayCommand]
    private async Task RenameMember((FamilyMember Member, string NewName) parameters)
    {
        var (member, newName) = parameters;
        if (member is null || _currentFamilyData is null || string.IsNullOrWhiteSpace(newName))
        {
            return;
        }

        try
        {
            var dto = new UpdateMemberNameDTO { Name = newName };
            await _familyServiceV2.UpdateMemberNameAsync(_currentFamilyId!, member.UserId, dto);

            // Local names change only after the server call succeeds. On failure the exception is
            // logged and the member, card and child list keep their old names.
            member.Name = newName;
            var card = FamilyMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
            if (card is not null)
            {
                card.Name = newName;
                card.Member = member;
            }

            var roleInData = _children.FirstOrDefault(c => c.UserId == member.UserId);
            if (roleInData is not null) roleInData.Name = newName;
            // Runs after both the card and _children are updated, so the selected-child scope sees
            // the new name.
            SyncSelectedChildScope();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to rename member {UserId}", member.UserId);
        }
    }
}
