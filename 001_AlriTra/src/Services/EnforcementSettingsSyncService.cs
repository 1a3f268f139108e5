using AlriTra.Contracts.Keys;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Usage;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Services;

/// <summary>
/// Carries the warning settings into the signed-in member's keys that the warnings services read,
/// and writes them to the Enforcement value of the child's usage limits on the server
/// ("ForceShutdown", "Warning", or "Info" for no warnings), only when they differ from what was
/// last synced and from what the server holds.
/// </summary>
public class EnforcementSettingsSyncService : IEnforcementSettingsSyncService
{
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly ICurrentUserService _currentUserService;
    private readonly IUsageSettingsService _usageSettingsService;
    private readonly ILoggerService _logger;
    private readonly object _sync = new();
    /// <summary>
    /// The settings last synced; null before the first sync and after a failed one, so the next
    /// call tries again.
    /// </summary>
    private UsageWarnings? _lastSynced;

    public EnforcementSettingsSyncService(
        ISettingsServiceV2 settingsServiceV2,
        ICurrentUserService currentUserService,
        IUsageSettingsService usageSettingsService,
        ILoggerService logger)
    {
        _settingsServiceV2 = settingsServiceV2;
        _currentUserService = currentUserService;
        _usageSettingsService = usageSettingsService;
        _logger = logger;
    }

    public void SyncFromUsageWarnings(UsageWarnings warnings)
    {
        // Callers pass the warnings of limits that may not have loaded.
        if (warnings is null)
        {
            return;
        }

        var familyUserId = _currentUserService.GetFamilyUserId();
        if (!string.IsNullOrEmpty(familyUserId))
        {
            _usageSettingsService.SetSettingsBool(familyUserId + UsageSettingsKeys.ForceShutdown, warnings.ForceShutdown);
            _usageSettingsService.SetSettingsInt(familyUserId + UsageSettingsKeys.WarningLeadTime, warnings.LeadTime);
            _usageSettingsService.SetSettingsBool(familyUserId + UsageSettingsKeys.IsWarningEnabled, warnings.IsEnabled);
        }

        var settings = new UsageWarnings(warnings.IsEnabled, warnings.LeadTime, warnings.ForceShutdown);
        lock (_sync)
        {
            if (_lastSynced is not null && _lastSynced.IsEqual(settings))
            {
                return;
            }

            _lastSynced = settings;
        }

        _ = SyncAsync(settings);
    }

    private async Task SyncAsync(UsageWarnings settings)
    {
        try
        {
            var userId = _currentUserService.GetUserId();
            var familyId = _currentUserService.GetFamilyId();
            var limits = await _settingsServiceV2.GetUsageLimitsAsync(userId, familyId);
            if (limits is null)
            {
                return;
            }

            // The server value is read the way the usage-limits mapper reads it, so settings that
            // came from the server never write it back.
            var serverForceShutdown = string.Equals(limits.Enforcement, "ForceShutdown", StringComparison.OrdinalIgnoreCase);
            var serverIsEnabled = serverForceShutdown
                || string.Equals(limits.Enforcement, "Warning", StringComparison.OrdinalIgnoreCase);
            if (serverForceShutdown == settings.ForceShutdown && serverIsEnabled == settings.IsEnabled)
            {
                return;
            }

            limits.Enforcement = settings.ForceShutdown ? "ForceShutdown" : settings.IsEnabled ? "Warning" : "Info";
            await _settingsServiceV2.UpdateUsageLimitsAsync(userId, familyId, limits);
        }
        catch (Exception ex)
        {
            lock (_sync)
            {
                _lastSynced = null;
            }

            _logger.LogException(ex);
        }
    }
}
