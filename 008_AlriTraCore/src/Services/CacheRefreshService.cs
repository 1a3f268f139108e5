/*
 * Fetches each relevant child's chores and time-bank balances ahead of use and discards the
 * results, so the calls run only for whatever those services do when they are asked. RefreshAsync
 * gates the work. It stops when the connectivity monitor reports offline, when the current user
 * has no family id, when the family's feature flags can't be loaded, or when neither feature is
 * on. A child user refreshes only their own data, while any other user loads the family and walks
 * every member whose role is Child. Failures are logged and absorbed at the narrowest scope, so
 * one failing call or child does not stop the rest.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Services;

public class CacheRefreshService : ICacheRefreshService
{
    /// <summary>
    /// Feature keys are looked up in the family features response, and IsFeatureEnabled ignores
    /// case when it matches them.
    /// </summary>
    private const string TimeBankEnabledKey = "time_bank_enabled";
    /// <summary>
    /// This flag gates the chores fetch in RefreshChildDataAsync.
    /// </summary>
    private const string ChoreRewardsEnabledKey = "time_bank_rewards_enabled";

    private readonly IConnectivityMonitor _connectivityMonitor;
    private readonly ICurrentUserService _currentUserService;
    private readonly IFamilyServiceV2 _familyService;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly ITimeBankService _timeBankService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly ILoggerService _logger;

    public CacheRefreshService(
        IConnectivityMonitor connectivityMonitor,
        ICurrentUserService currentUserService,
        IFamilyServiceV2 familyService,
        IChoreRewardsService choreRewardsService,
        ITimeBankService timeBankService,
        IFamilyFeaturesService familyFeaturesService,
        ILoggerService logger)
    {
        _connectivityMonitor = connectivityMonitor;
        _currentUserService = currentUserService;
        _familyService = familyService;
        _choreRewardsService = choreRewardsService;
        _timeBankService = timeBankService;
        _familyFeaturesService = familyFeaturesService;
        _logger = logger;
    }

    public async Task RefreshAsync()
    {
        try
        {
            if (!_connectivityMonitor.IsOnline)
            {
                _logger.LogEvent("CacheRefresh_Skipped", new Dictionary<string, string>
                {
                    ["Reason"] = "Offline"
                });
                return;
            }

            var familyId = _currentUserService.GetFamilyId();
            if (string.IsNullOrWhiteSpace(familyId))
            {
                _logger.LogEvent("CacheRefresh_Skipped", new Dictionary<string, string>
                {
                    ["Reason"] = "NoFamilyId"
                });
                return;
            }

            _logger.LogEvent("CacheRefresh_Started");

            // A thrown fetch is logged on its own and then handled like a null response, so the
            // run still ends with CacheRefresh_Completed rather than CacheRefresh_Failed.
            FamilyFeaturesResponse? familyFeatures = null;
            try
            {
                familyFeatures = await _familyFeaturesService.GetFamilyFeaturesAsync(familyId);
            }
            catch (Exception ex)
            {
                _logger.LogException(new Exception("CacheRefresh_FamilyFeatures_Failed", ex));
            }

            if (familyFeatures is null)
            {
                _logger.LogEvent("CacheRefresh_Completed");
                return;
            }

            var choresEnabled = IsFeatureEnabled(familyFeatures, ChoreRewardsEnabledKey);
            var timeBankEnabled = IsFeatureEnabled(familyFeatures, TimeBankEnabledKey);

            // Both flags are false when the response has no Features list or neither key carries a
            // true value, and then nothing is fetched.
            if (!choresEnabled && !timeBankEnabled)
            {
                _logger.LogEvent("CacheRefresh_Completed");
                return;
            }

            // A child refreshes only itself; a null or blank member id is dropped inside
            // RefreshChildDataAsync without any log entry.
            if (_currentUserService.IsChild())
            {
                var childUserId = _currentUserService.GetFamilyMemberUserId();
                await RefreshChildDataAsync(childUserId, familyId, choresEnabled, timeBankEnabled);
            }
            else
            {
                await RefreshAllChildrenDataAsync(familyId, choresEnabled, timeBankEnabled);
            }

            _logger.LogEvent("CacheRefresh_Completed");
        }
        catch (Exception ex)
        {
            // This catches anything the narrower handlers let through, for example a throwing
            // IsChild or GetFamilyId, so callers of RefreshAsync get a log entry instead of an
            // exception.
            _logger.LogException(new Exception("CacheRefresh_Failed", ex));
        }
    }

    /// <summary>
    /// Loads the family once and refreshes children one after another, awaiting each before the
    /// next. Roles match Child ignoring case, so "child" counts, and members with blank ids are
    /// dropped. The familyId argument is only passed on to the per-child calls. If the family load
    /// throws, or it yields no members or no children, the method returns without refreshing
    /// anything.
    /// </summary>
    private async Task RefreshAllChildrenDataAsync(
        string familyId,
        bool choresEnabled,
        bool timeBankEnabled)
    {
        List<string>? childUserIds = null;

        try
        {
            var family = await _familyService.GetFamilyAsync();
            childUserIds = family?.Members?
                .Where(m => string.Equals(m.Role, "Child", StringComparison.OrdinalIgnoreCase))
                .Select(m => m.UserId)
                .Where(userId => !string.IsNullOrWhiteSpace(userId))
                .ToList();
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("CacheRefresh_GetFamily_Failed", ex));
        }

        if (childUserIds is null || childUserIds.Count == 0)
        {
            return;
        }

        foreach (var userId in childUserIds)
        {
            await RefreshChildDataAsync(userId, familyId, choresEnabled, timeBankEnabled);
        }
    }

    /// <summary>
    /// Chores are fetched before balances, and each runs in its own SafeCallAsync, so a failed
    /// chores call does not stop the balances call.
    /// </summary>
    private async Task RefreshChildDataAsync(
        string childUserId,
        string familyId,
        bool choresEnabled,
        bool timeBankEnabled)
    {
        if (string.IsNullOrWhiteSpace(childUserId))
        {
            return;
        }

        if (choresEnabled)
        {
            await SafeCallAsync(
                () => _choreRewardsService.GetChoresAsync(childUserId, familyId, null),
                $"Chores_{childUserId}");
        }

        if (timeBankEnabled)
        {
            await SafeCallAsync(
                () => _timeBankService.GetBalancesAsync(childUserId, familyId),
                $"TimeBankBalances_{childUserId}");
        }
    }

    /// <summary>
    /// Returns true only when some feature matches the key ignoring case and has BoolValue true; a
    /// null BoolValue counts as false. For example, FeatureKey "TIME_BANK_ENABLED" with BoolValue
    /// null yields false.
    /// </summary>
    private static bool IsFeatureEnabled(FamilyFeaturesResponse features, string featureKey)
    {
        var items = features.Features;
        if (items is null)
        {
            return false;
        }

        return items.Any(feature =>
            string.Equals(feature.FeatureKey, featureKey, StringComparison.OrdinalIgnoreCase)
            && (feature.BoolValue ?? false));
    }

    /// <summary>
    /// Awaits the call and discards its result. A failure is logged with the operation name in the
    /// message, for example CacheRefresh_Chores_42_Failed for child id "42".
    /// </summary>
    private async Task SafeCallAsync<T>(Func<Task<T>> call, string operationName)
    {
        try
        {
            await call();
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception($"CacheRefresh_{operationName}_Failed", ex));
        }
    }
}
