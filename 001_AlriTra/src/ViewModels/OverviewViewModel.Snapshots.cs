/*
 * Restores and saves the parent overview so cached content can appear before a fresh load
 * finishes, and applies fresh overview responses only while they still match the current
 * navigation. A snapshot from the landing-page cache is copied into view-model fields and
 * collections, and current state is written back only when at least one module has loaded. Fresh
 * loads go through a snapshot coordinator, and each new load cancels the one before it. A result
 * is applied only if its token is not cancelled, its load version and cache partition still match,
 * and the response's user, family, role and selected child agree with the request.
 */
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.LandingCache;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel
{
    #region Private Methods

    /// <summary>
    /// When CurrentUserRole is present, FamilyData is rebuilt, and a FamilyId that is not a GUID
    /// becomes Guid.Empty; when the role is blank, the previous FamilyData is kept.
    /// </summary>
    private void ApplyParentOverviewSnapshot(ParentOverviewSnapshot snapshot)
    {
        _currentFamilyId = snapshot.FamilyId;
        FamilyName = snapshot.FamilyName;
        CurrentDate = FormatDisplayDate(DateTime.Now);

        // An empty id or the placeholder "none", in any casing, means no family.
        HasFamily = !string.IsNullOrWhiteSpace(snapshot.FamilyId) &&
                    !string.Equals(snapshot.FamilyId, "none", StringComparison.OrdinalIgnoreCase);

        if (!string.IsNullOrWhiteSpace(snapshot.CurrentUserRole))
        {
            _currentFamilyData = new FamilyData
            {
                Id = Guid.TryParse(snapshot.FamilyId, out var familyId) ? familyId : Guid.Empty,
                FamilyName = string.IsNullOrWhiteSpace(snapshot.CoreFamilyName)
                    ? snapshot.FamilyName
                    : snapshot.CoreFamilyName,
                CurrentUserRole = ParseCachedRole(snapshot.CurrentUserRole)
            };
        }

        // Notifies bindings to re-read these properties now that the family id and family data may
        // have changed.
        OnPropertyChanged(nameof(CanUpdateRoles));
        OnPropertyChanged(nameof(CanRemoveMembers));
        OnPropertyChanged(nameof(HasMemberManagementPermissions));
        OnPropertyChanged(nameof(CanRefreshParentOverview));

        // A null child list gives an empty one, and any mapped member whose role is not Child is
        // dropped.
        _children = (snapshot.Children ?? [])
            .Select(LandingPageSnapshotMapper.ToFamilyMember)
            .Where(m => m.Role == FamilyRole.Child)
            .ToList();

        Children.Clear();
        foreach (var c in _children)
        {
            Children.Add(c);
        }

        _weeklySummaries = snapshot.WeeklySummaries;

        // Each module is replaced only when the snapshot has items, so a null or empty list leaves
        // the items already on screen and does not reset HasFamilyMembers.
        if (snapshot.FamilyMemberCards is { Count: > 0 })
        {
            ReplaceFamilyMemberCards(snapshot.FamilyMemberCards.Select(LandingPageSnapshotMapper.ToFamilyMemberCard).ToList());
            HasFamilyMembers = true;
        }

        if (snapshot.PendingRequests is { Count: > 0 })
        {
            ReplacePendingRequests(snapshot.PendingRequests.Select(LandingPageSnapshotMapper.ToPendingRequestCard).ToList());
            UpdatePendingRequestMetrics();
        }

        if (snapshot.WeeklyBarPoints is { Count: > 0 })
        {
            ReplaceWeeklyBarPoints(snapshot.WeeklyBarPoints.Select(LandingPageSnapshotMapper.ToWeeklyBarPoint).ToList());
        }

        if (!string.IsNullOrWhiteSpace(snapshot.SelectedChildUserId))
        {
            var selectedChild = _children.FirstOrDefault(c => c.UserId == snapshot.SelectedChildUserId) ??
                                Children.FirstOrDefault(c => c.UserId == snapshot.SelectedChildUserId);
            if (selectedChild is not null)
            {
                // The suppress flag is true only for this one assignment and is cleared right
                // after it.
                _suppressSelectedChildAutoLoad = true;
                SelectedChild = selectedChild;
                _suppressSelectedChildAutoLoad = false;
            }
        }

        // These flags record which modules the snapshot held, so a later save writes only those
        // modules.
        _hasRenderedContent = snapshot.HasAnyModule;
        _hasLoadedFamilyMembersModule = snapshot.HasFamilyMembersModule;
        _hasLoadedPendingRequestsModule = snapshot.HasPendingRequestsModule;
        _hasLoadedWeeklyUsageModule = snapshot.HasWeeklyUsageModule;
    }

    /// <summary>
    /// Does nothing when CanRefreshParentOverview is false. A module that has not loaded is saved
    /// as null rather than empty, and only pending requests whose IsPending is true are kept.
    /// </summary>
    private void SaveParentOverviewSnapshot()
    {
        if (!CanRefreshParentOverview)
        {
            return;
        }

        var snapshot = new ParentOverviewSnapshot
        {
            Partition = LandingPageSnapshotMapper.CreatePartitionMetadata(_userInfoStorageService),
            FamilyId = _currentFamilyId,
            FamilyName = FamilyName,
            CoreFamilyName = _currentFamilyData?.FamilyName ?? string.Empty,
            CurrentUserRole = _currentFamilyData?.CurrentUserRole.GetDescription() ?? string.Empty,
            Children = Children.Select(LandingPageSnapshotMapper.ToChildMemberSnapshot).ToList(),
            FamilyMemberCards = _hasLoadedFamilyMembersModule
                ? FamilyMemberCards.Select(LandingPageSnapshotMapper.ToFamilyMemberCardSnapshot).ToList()
                : null,
            PendingRequests = _hasLoadedPendingRequestsModule
                ? PendingRequests.Where(r => r.IsPending).Select(LandingPageSnapshotMapper.ToPendingRequestSnapshot)
                    .ToList()
                : null,
            WeeklyBarPoints = _hasLoadedWeeklyUsageModule
                ? WeeklyBarPoints.Select(LandingPageSnapshotMapper.ToWeeklyBarPointSnapshot).ToList()
                : null,
            WeeklySummaries = _weeklySummaries,
            SelectedChildUserId = SelectedChild?.UserId
        };

        // When the snapshot reports no module, nothing is saved.
        if (!snapshot.HasAnyModule)
        {
            return;
        }

        _landingPageCache.SaveParentOverview(snapshot);
    }

    /// <summary>
    /// Each module shows as loading exactly when the snapshot lacks it.
    /// </summary>
    private void UpdateModuleLoadingFlagsFromSnapshot(ParentOverviewSnapshot snapshot)
    {
        IsFamilyMembersLoading = !snapshot.HasFamilyMembersModule;
        IsPendingRequestsLoading = !snapshot.HasPendingRequestsModule;
        IsWeeklyUsageLoading = !snapshot.HasWeeklyUsageModule;
    }

    /// <summary>
    /// Reports once per navigation, guarded by _loggedFirstContentForNavigation. For example, a
    /// load that started 1500 ms ago reports "1500", and a start time in the future is clamped to
    /// 0.
    /// </summary>
    private void LogTimeToFirstContent(DateTime loadStartedUtc, string source)
    {
        if (_loggedFirstContentForNavigation)
        {
            return;
        }

        _loggedFirstContentForNavigation = true;
        var elapsedMs = (int)Math.Max(0, (DateTime.UtcNow - loadStartedUtc).TotalMilliseconds);

        _telemetryLogger.LogEvent("TimeToFirstContent", new Dictionary<string, string>
        {
            ["Role"] = _currentUserService.GetFamilyRole().GetDescription(),
            ["Source"] = source,
            ["ElapsedMs"] = elapsedMs.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["Page"] = "ParentOverview"
        });
        _telemetryLogger.LogMetric("Overview.TimeToFirstContentMs.ParentAdmin", elapsedMs);
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so any other text, including a different casing, gives
    /// FamilyRole.None.
    /// </summary>
    private static FamilyRole ParseCachedRole(string role) => role switch
    {
        "Child" => FamilyRole.Child,
        "Parent" => FamilyRole.Parent,
        "FamilyAdmin" => FamilyRole.FamilyAdmin,
        _ => FamilyRole.None
    };
    #endregion Private Methods

    /// <summary>
    /// The token is read before the exchange, so it stays usable even if a later call cancels and
    /// disposes this source at once. The exchange is atomic, so each source is cancelled and
    /// disposed by only the call that replaced it.
    /// </summary>
    private CancellationToken BeginOverviewLoad()
    {
        var cancellationSource = new CancellationTokenSource();
        var cancellationToken = cancellationSource.Token;
        var previousCancellation = Interlocked.Exchange(ref _overviewLoadCancellation, cancellationSource);

        if (previousCancellation is not null)
        {
            previousCancellation.Cancel();
            previousCancellation.Dispose();
        }

        return cancellationToken;
    }

    /// <summary>
    /// Returns false when there is no coordinator, the response is null or stale, it does not match
    /// the request, it has no parent branch, or its family id is not a GUID. Only otherwise is the
    /// response applied.
    /// </summary>
    private async Task<bool> LoadParentOverviewSnapshotAsync(
        int loadVersion,
        string partitionKey,
        string? selectedChildUserId,
        CancellationToken cancellationToken,
        bool requireSelectedChildMatch = false,
        bool forceRefresh = false)
    {
        if (_overviewSnapshotCoordinator is null)
        {
            return false;
        }

        var key = OverviewSnapshotKey.Create(
            CachePartition.GetAccountKey(_userInfoStorageService),
            CachePartition.GetFamilyId(_userInfoStorageService),
            CachePartition.GetRole(_userInfoStorageService),
            selectedChildUserId);
        // With a cached family id, the policy-day lookup starts before the overview is awaited, so
        // the two run at once. Without one, the lookup waits for the response's family id.
        var hasCachedFamilyHint = !string.IsNullOrWhiteSpace(key.FamilyId) &&
            !string.Equals(key.FamilyId, "none", StringComparison.OrdinalIgnoreCase);
        var policyDayTask = hasCachedFamilyHint
            ? ResolvePolicyDayContextAsync(key.FamilyId)
            : null;

        var response = forceRefresh
            ? await _overviewSnapshotCoordinator.RefreshOverviewAsync(key, cancellationToken)
            : await _overviewSnapshotCoordinator.GetOverviewAsync(key, cancellationToken);
        var policyDayContext = policyDayTask is not null
            ? await policyDayTask
            : await ResolvePolicyDayContextAsync(response?.ActiveFamily?.FamilyId);

        // The staleness check comes after both awaits, because navigation or the account may have
        // changed while they ran. The selected child is compared only when
        // requireSelectedChildMatch is set.
        if (response is null || !CanApplyOverviewResult(
            loadVersion,
            partitionKey,
            cancellationToken,
            requireSelectedChildMatch ? selectedChildUserId : null))
        {
            return false;
        }

        var role = ParseOverviewRole(response.Role);
        var requestedRole = ParseOverviewRole(key.Role);
        var currentUserId = _currentUserService.GetUserId();
        // Each clause passes when the request side is blank. For example, a key family id of
        // "none" accepts any family, a requested role of None accepts any role, and a blank
        // selected child on either side skips that comparison.
        var responseMatchesRequest = (string.IsNullOrWhiteSpace(currentUserId) ||
            string.Equals(response.CurrentUser.UserId, currentUserId, StringComparison.OrdinalIgnoreCase)) &&
            (string.IsNullOrWhiteSpace(key.FamilyId) ||
             string.Equals(key.FamilyId, "none", StringComparison.OrdinalIgnoreCase) ||
             string.Equals(response.ActiveFamily.FamilyId, key.FamilyId, StringComparison.OrdinalIgnoreCase)) &&
            (requestedRole == FamilyRole.None || role == requestedRole) &&
            (string.IsNullOrWhiteSpace(selectedChildUserId) ||
             string.IsNullOrWhiteSpace(response.SelectedChildUserId) ||
             string.Equals(response.SelectedChildUserId, selectedChildUserId, StringComparison.OrdinalIgnoreCase));
        if (!responseMatchesRequest)
        {
            _logger.LogWarning("Ignoring overview response whose user/family/role/selected child does not match the request.");
            return false;
        }

        // Only Parent and FamilyAdmin responses that carry a parent branch are applied here.
        if (response.Parent is null || role is not (FamilyRole.Parent or FamilyRole.FamilyAdmin))
        {
            _logger.LogWarning("Ignoring overview response without a parent branch for role {Role}.", response.Role);
            return false;
        }
        if (!Guid.TryParse(response.ActiveFamily.FamilyId, out var activeFamilyId))
        {
            _logger.LogWarning("Ignoring overview response with invalid active family id {FamilyId}.", response.ActiveFamily.FamilyId);
            return false;
        }

        // The family's current weekday comes from the policy-day context rather than the local
        // clock.
        _familyToday = policyDayContext.TodayDate.DayOfWeek;
        ApplyParentOverviewResponse(response, response.Parent, activeFamilyId, role, selectedChildUserId, policyDayContext.TodayDate);

        return true;
    }

    /// <summary>
    /// A result is stale if its token is cancelled, another navigation has bumped
    /// _navigationLoadVersion, or the retention key differs, ignoring case. Volatile.Read makes
    /// sure the latest version written by another thread is seen.
    /// </summary>
    private bool CanApplyOverviewResult(
        int loadVersion,
        string partitionKey,
        CancellationToken cancellationToken,
        string? expectedSelectedChildUserId = null)
    {
        if (cancellationToken.IsCancellationRequested ||
            loadVersion != Volatile.Read(ref _navigationLoadVersion) ||
            !string.Equals(partitionKey, CachePartition.BuildRetentionKey(_userInfoStorageService), StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // With no expected child, any selection passes. Otherwise the current SelectedChild must
        // have that user id, ignoring case.
        return string.IsNullOrWhiteSpace(expectedSelectedChildUserId) ||
               string.Equals(SelectedChild?.UserId, expectedSelectedChildUserId, StringComparison.OrdinalIgnoreCase);
    }
}
