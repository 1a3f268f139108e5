/*
 * Clears Tamper-reason enforcement for an authenticated child session in two passes, both through
 * IApplicationService.CancelEnforcedLogoff. The first pass runs at once inside
 * ScheduleRecoveryCheck, but only when EnforcementStateResolver reports that the stored state came
 * from another app version than the installed one. The second runs once after RecoveryDelay on a
 * timer and clears any Tamper state still stored. Failures in either pass are logged, not thrown.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.Enforcement;

namespace AlriTra.Services;

/// <summary>
/// After app startup, removes Tamper enforcement armed by another app version
/// and, after a recovery delay, clears stale Tamper locks for a child session.
/// </summary>
public sealed class TamperEnforcementRecoveryMonitor
{
    /// <summary>
    /// Due time of the one-shot timer; with Timeout.InfiniteTimeSpan as the period, the callback
    /// fires once, two minutes after scheduling.
    /// </summary>
    public static readonly TimeSpan RecoveryDelay = TimeSpan.FromMinutes(2);

    private readonly IApplicationService _applicationService;
    private readonly IEnforcementStateStore _enforcementStateStore;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAuthService _authService;
    private readonly IInstalledVersionProvider _installedVersionProvider;
    private readonly ILoggerService _logger;

    /// <summary>
    /// Kept so a later ScheduleRecoveryCheck can dispose the pending timer, and so the timer stays
    /// referenced until it fires.
    /// </summary>
    private System.Threading.Timer? _recoveryTimer;

    public TamperEnforcementRecoveryMonitor(
        IApplicationService applicationService,
        IEnforcementStateStore enforcementStateStore,
        ICurrentUserService currentUserService,
        IAuthService authService,
        IInstalledVersionProvider installedVersionProvider,
        ILoggerService logger)
    {
        _applicationService = applicationService;
        _enforcementStateStore = enforcementStateStore;
        _currentUserService = currentUserService;
        _authService = authService;
        _installedVersionProvider = installedVersionProvider;
        _logger = logger;
    }

    public void ScheduleRecoveryCheck()
    {
        // Non-child or signed-out sessions skip both passes, including the version check.
        if (!_authService.IsAuthenticated() || !_currentUserService.IsChild())
            return;

        ClearTamperFromOtherAppVersion();

        // Disposing the previous timer first means repeated calls restart the two-minute window
        // instead of stacking several delayed clears.
        _recoveryTimer?.Dispose();
        _recoveryTimer = new System.Threading.Timer(_ =>
        {
            TryClearStaleTamperEnforcement();
        }, null, RecoveryDelay, System.Threading.Timeout.InfiniteTimeSpan);
    }

    private void ClearTamperFromOtherAppVersion()
    {
        try
        {
            var state = _enforcementStateStore.GetState();
            var installedVersion = _installedVersionProvider.GetInstalledVersion();
            // A null state means nothing is armed, so there is nothing to cancel.
            if (state is null || !EnforcementStateResolver.IsTamperFromOtherAppVersion(state, installedVersion))
                return;

            _applicationService.CancelEnforcedLogoff();
            _logger.LogInformation(
                "Cleared Tamper enforcement armed by app version {0} after update to {1}.",
                state.AppVersion ?? "unknown",
                installedVersion);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private void TryClearStaleTamperEnforcement()
    {
        try
        {
            // Checked again because the callback runs on the thread pool two minutes later, and
            // the session may have changed meanwhile.
            if (!_authService.IsAuthenticated() || !_currentUserService.IsChild())
                return;

            var state = _enforcementStateStore.GetState();
            // Only a Tamper reason is cleared here; enforcement armed for any other reason is left
            // in place.
            if (state is null || state.Reason != Core.Models.Enforcement.EnforcementReason.Tamper)
                return;

            _applicationService.CancelEnforcedLogoff();
            _logger.LogInformation("Cleared stale Tamper enforcement after healthy child session recovery window.");
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
