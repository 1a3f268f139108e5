using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Services;

/// <summary>
/// Reports what the signed-in child is doing for the parent's "Current activity" row: active with
/// the app in front, or idle after a stretch without input, and the break in effect. When the app
/// stops, the device is reported offline.
/// </summary>
public sealed class CurrentActivityReporter : PeriodicHostedService
{
    private static readonly TimeSpan ReportInterval = TimeSpan.FromSeconds(30);

    /// <summary>
    /// No keyboard or mouse input for this long counts as idle.
    /// </summary>
    private static readonly TimeSpan IdleThreshold = TimeSpan.FromMinutes(5);

    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly IIdleDetector _idleDetector;
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IBreakTimerTrackingService _breakTimerTrackingService;
    private readonly IScheduledInterruptionEnforcementService _scheduledInterruptionEnforcementService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IAuthService _authService;
    private readonly ICurrentUserService _currentUserService;
    private readonly ILoggerService _logger;

    /// <summary>
    /// Set only after a report went through without throwing. It decides whether an offline report
    /// is sent on stop.
    /// </summary>
    private bool _hasReported;

    public CurrentActivityReporter(
        IClientPresenceApiClient clientPresenceApiClient,
        IIdleDetector idleDetector,
        IActiveWindowTrackingService activeWindowTrackingService,
        IBreakTimerTrackingService breakTimerTrackingService,
        IScheduledInterruptionEnforcementService scheduledInterruptionEnforcementService,
        ITrustedTimeProvider trustedTimeProvider,
        IAuthService authService,
        ICurrentUserService currentUserService,
        ILoggerService logger)
        : base(ReportInterval, logger)
    {
        _clientPresenceApiClient = clientPresenceApiClient;
        _idleDetector = idleDetector;
        _activeWindowTrackingService = activeWindowTrackingService;
        _breakTimerTrackingService = breakTimerTrackingService;
        _scheduledInterruptionEnforcementService = scheduledInterruptionEnforcementService;
        _trustedTimeProvider = trustedTimeProvider;
        _authService = authService;
        _currentUserService = currentUserService;
        _logger = logger;
    }

    protected override bool ShouldRun() => IsSignedInChild();

    protected override async Task RunOnceAsync(CancellationToken cancellationToken)
    {
        await ReportAsync(cancellationToken);
        // Not set when ReportAsync throws. A device that never reported activity is never reported
        // offline.
        _hasReported = true;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Waits for the periodic loop to end before sending the final offline state.
        await base.ExecuteAsync(stoppingToken);

        // The sign-in check is repeated because the user may have signed out or switched while the
        // loop ran.
        if (_hasReported && IsSignedInChild())
        {
            try
            {
                // The stopping token is already cancelled at this point, so passing it would abort
                // the final report.
                await _clientPresenceApiClient.SendActivityAsync(ClientActivityState.Offline, null, false, null, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Only logged, so a failed offline report does not fail the shutdown.
                _logger.LogException(ex);
            }
        }
    }

    private bool IsSignedInChild() => _authService.GetIsUserAuthenticated() && _currentUserService.IsChild();

    private async Task ReportAsync(CancellationToken cancellationToken)
    {
        // Idle is checked first. An idle report carries no app even if a window is in front, but
        // it still carries the break.
        if (_idleDetector.GetIdleDuration() >= IdleThreshold)
        {
            await _clientPresenceApiClient.SendActivityAsync(ClientActivityState.Idle, null, false, GetActivityBreak(), cancellationToken);
            return;
        }

        var appName = _activeWindowTrackingService.GetShareableCurrentApp();
        await _clientPresenceApiClient.SendActivityAsync(
            ClientActivityState.Active,
            string.IsNullOrWhiteSpace(appName) ? null : appName,
            _activeWindowTrackingService.GetIsCurrentAppGame(),
            GetActivityBreak(),
            cancellationToken);
    }

    /// <summary>
    /// A scheduled interruption that blocks everything wins over one that blocks only games; the
    /// game break timer, which has no title, blocks only games. Reminders and informational rules
    /// are no break.
    /// </summary>
    private ClientActivityBreak? GetActivityBreak()
    {
        // Falls back to the OId when the user has no family-member id.
        var userId = _currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrWhiteSpace(userId))
        {
            userId = _currentUserService.GetOId();
        }

        var familyId = _currentUserService.GetFamilyId();
        // Read once, so the rule evaluation and the break timer's end use the same instant.
        var nowUtc = _trustedTimeProvider.UtcNow;

        // The order matters: false is evaluated first, so a rule that blocks everything wins over
        // a games-only one.
        foreach (var gamesOnly in new[] { false, true })
        {
            var evaluation = _scheduledInterruptionEnforcementService.Evaluate(userId, familyId, gamesOnly, nowUtc);
            if (evaluation.IsActive && !evaluation.IsReminderOnly && !evaluation.IsInformational)
            {
                return new ClientActivityBreak(evaluation.RuleTitle, evaluation.EndUtc, gamesOnly);
            }
        }

        var breakTimer = _breakTimerTrackingService.Data;
        if (breakTimer is { ActivateBreakTimer: true, IsDisabled: false, IsBreak: true })
        {
            // The end is now plus the time left. For example, 10:00 UTC with 4 minutes remaining
            // gives 10:04 UTC.
            return new ClientActivityBreak(null, nowUtc + breakTimer.RemainingBrakeTime, GamesOnly: true);
        }

        return null;
    }
}
