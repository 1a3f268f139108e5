using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;
using AlriTra.Core.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Events;
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Services;
/// <summary>
/// Tracks the signed-in child's game time, the time the active-window tracker counts for tracked
/// games, and applies, in the same order as the screen-time tracker, scheduled interruptions,
/// owning-day (overnight) decisions, then daily game limit and allowed-hours checks.
/// </summary>
public class GameTimeTrackingService : BaseTimeTrackingService, IGameTimeTrackingService
{
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IUsageLimitsProvider _usageLimitsProvider;
    private readonly IUsageStorageService _usageStorageService;
    private readonly IUsageSyncService _usageSyncService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IChildTimeBankOfferCoordinator _childTimeBankOfferCoordinator;
    private readonly ISelfEnforcingGameService _selfEnforcingGameService;
    private readonly IEventAggregatorService _eventAggregatorService;
    private readonly ITimeRangeChecker _timeRangeChecker;
    private readonly IEnforcementComplianceService _enforcementComplianceService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IOvernightEnforcementService _overnightEnforcementService;
    private readonly IScheduledInterruptionEnforcementService _scheduledInterruptionEnforcementService;
    private readonly OwningDayDecisionCoordinator _owningDayDecisionCoordinator = new();
    /// <summary>
    /// The tracker's game total at the last FetchTimeUsed. Null until the first one, so the time the
    /// tracker already held at start-up, which the stored game time includes, is not counted again.
    /// </summary>
    private TimeSpan? _lastTrackedGameDuration;

    public GameTimeTrackingService(
        IActiveWindowTrackingService activeWindowTrackingService,
        IAuthService authService,
        IUsageLimitsProvider usageLimitsProvider,
        IUsageStorageService usageStorageService,
        IUsageSyncService usageSyncService,
        IGameTimeWarningsService gameTimeWarningsService,
        ICurrentUserService currentUserService,
        IChildTimeBankOfferCoordinator childTimeBankOfferCoordinator,
        ISelfEnforcingGameService selfEnforcingGameService,
        ITimeRangeChecker timeRangeChecker,
        IEnforcementComplianceService enforcementComplianceService,
        ITrustedTimeProvider trustedTimeProvider,
        IEventAggregatorService? eventAggregatorService = null,
        IOvernightEnforcementService? overnightEnforcementService = null,
        IScheduledInterruptionEnforcementService? scheduledInterruptionEnforcementService = null)
        : base(authService, gameTimeWarningsService)
    {
        _activeWindowTrackingService = activeWindowTrackingService;
        _usageLimitsProvider = usageLimitsProvider;
        _usageStorageService = usageStorageService;
        _usageSyncService = usageSyncService;
        _currentUserService = currentUserService;
        _childTimeBankOfferCoordinator = childTimeBankOfferCoordinator;
        _selfEnforcingGameService = selfEnforcingGameService;
        _timeRangeChecker = timeRangeChecker;
        _enforcementComplianceService = enforcementComplianceService;
        _trustedTimeProvider = trustedTimeProvider;
        _eventAggregatorService = eventAggregatorService;
        _overnightEnforcementService = overnightEnforcementService;
        _scheduledInterruptionEnforcementService = scheduledInterruptionEnforcementService;
        _warningsService.FetchUsagesSettings();
        // Game warnings come from the warnings service directly, so the base class's generic
        // time warning is turned off.
        SuppressBaseTimeWarning = true;
    }

    public override void FetchTimeUsed()
    {
        if (!_authService.GetIsUserAuthenticated()) return;

        // The tracker's total is taken (not peeked) here, so the open game session's time so far is
        // added to it; what it grew by since the last call is this call's game time.
        var trackedGameDuration = _activeWindowTrackingService.GetTotalGameDuration();
        var increment = GetGameTimeIncrement(trackedGameDuration);
        _lastTrackedGameDuration = trackedGameDuration;
        if (increment > TimeSpan.Zero)
        {
            _childTimeBankOfferCoordinator.RecordContinuationUsage("GameTime", increment);
        }

        ApplyUsageAndEnforcement(GetStoredGameTime() + increment, syncToLocalStore: true);
    }

    public override void EvaluateEnforcement()
    {
        if (!_authService.GetIsUserAuthenticated()) return;
        ApplyUsageAndEnforcement(
            GetStoredGameTime() + GetGameTimeIncrement(_activeWindowTrackingService.PeekTotalGameDuration()),
            syncToLocalStore: false);
    }

    /// <summary>
    /// The tracker counts the day from zero again after midnight, so a total below the last one is
    /// all new time.
    /// </summary>
    private TimeSpan GetGameTimeIncrement(TimeSpan trackedGameDuration)
    {
        if (_lastTrackedGameDuration is not { } lastTrackedGameDuration)
        {
            return TimeSpan.Zero;
        }

        return trackedGameDuration >= lastTrackedGameDuration
            ? trackedGameDuration - lastTrackedGameDuration
            : trackedGameDuration;
    }

    /// <summary>
    /// Today's stored game time, which the usage sync raises to the server's total when that is
    /// higher.
    /// </summary>
    private TimeSpan GetStoredGameTime() => _usageStorageService.LoadGameUsageInfo() ?? TimeSpan.Zero;

    /// <summary>
    /// Every path ends with OnTimeUpdated and, when requested, a local-store sync; only the first
    /// matching enforcement source runs, and non-child users just get progress updates.
    /// </summary>
    private void ApplyUsageAndEnforcement(TimeSpan timeUsed, bool syncToLocalStore)
    {
        Data.TimeUsed = timeUsed;
        UpdateTimeProgress(Data.TimeUsed);
        UpdateTimeProgressText(Data.TimeUsed);
        UpdateTimeBankStatus(
            Data.TimeUsed,
            _childTimeBankOfferCoordinator.IsTimeBankContinuationActive("GameTime"));

        if (_currentUserService.IsChild())
        {
            // A scheduled interruption that takes over enforcement outranks the owning-day and
            // daily-limit checks.
            if (TryApplyScheduledInterruptionEnforcement(isGame: true))
            {
                OnTimeUpdated();
                if (syncToLocalStore)
                {
                    _usageSyncService.SyncGameTimeToLocalStore(Data.TimeUsed);
                }

                return;
            }

            var owningDayDecision = GetOwningDayDecision();
            if (owningDayDecision.Applies)
            {
                ApplyOwningDayEnforcement(owningDayDecision);
                OnTimeUpdated();
                if (syncToLocalStore)
                {
                    _usageSyncService.SyncGameTimeToLocalStore(Data.TimeUsed);
                }

                return;
            }

            // Until GetLimits has loaded a limit, no violation is judged, so the default limit
            // values never trigger enforcement.
            if (!Data.HasLoadedLimits)
            {
                OnTimeUpdated();
                if (syncToLocalStore)
                {
                    _usageSyncService.SyncGameTimeToLocalStore(Data.TimeUsed);
                }

                return;
            }

            // Violated when the daily limit is used up, or when an allowed-hours range exists and
            // now falls outside it.
            var isLimitViolated = Data.TimeUsed >= Data.TimeLimit
                || (Data.TimeRange is not null && !_timeRangeChecker.IsTimeInRange(Data.TimeRange));
            _enforcementComplianceService.UpdateGameCompliance(Data.TimeUsed, Data.TimeLimit, Data.TimeRange);

            // While a self-enforcing game is in front, or within its grace period after a
            // violation, only the time-range warning is cleared and no warning or shutdown is
            // raised.
            if (_selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Game, isLimitViolated))
            {
                _warningsService.ClearTimeRangeWarningIfNeeded();
            }
            else
            {
                _warningsService.ValidateTimeRange(Data.TimeRange);
                _warningsService.ValidateWarning(Data.TimeLimit, Data.TimeUsed);
            }
        }

        OnTimeUpdated();
        if (syncToLocalStore)
        {
            _usageSyncService.SyncGameTimeToLocalStore(Data.TimeUsed);
        }
    }

    /// <summary>
    /// With no overnight service or no user/family scope the coordinator is reset and an empty
    /// result (Applies false) is returned, so normal limit checks run. Closed game sessions reach
    /// the offline store through the session sync; the one still open is passed by its start.
    /// </summary>
    private OvernightEnforcementResult GetOwningDayDecision()
    {
        if (_overnightEnforcementService is null
            || !TryGetOwningDayScope(out var userId, out var familyId))
        {
            _owningDayDecisionCoordinator.Reset();
            return new OvernightEnforcementResult();
        }

        var openSessionStartUtc = _activeWindowTrackingService.GetOpenTrackedSessionStartUtc();
        return _owningDayDecisionCoordinator.GetDecision(
            userId,
            familyId,
            () => openSessionStartUtc is not { } offlineSessionStartUtc
                ? _overnightEnforcementService.EvaluateOffline(
                    userId,
                    familyId,
                    OwningDayLimitType.GameTime)
                : _overnightEnforcementService.EvaluateOffline(
                    userId,
                    familyId,
                    OwningDayLimitType.GameTime,
                    offlineSessionStartUtc),
            () => openSessionStartUtc is not { } sessionStartUtc
                ? _overnightEnforcementService.EvaluateAsync(
                    userId,
                    familyId,
                    OwningDayLimitType.GameTime)
                : _overnightEnforcementService.EvaluateAsync(
                    userId,
                    familyId,
                    OwningDayLimitType.GameTime,
                    sessionStartUtc),
            EvaluateEnforcement);
    }

    private void ApplyOwningDayEnforcement(OvernightEnforcementResult result)
    {
        _enforcementComplianceService.UpdateGameCompliance(
            result.HasViolation && result.ShouldForceShutdown);

        // An unbounded runway with no violation cannot be deferred, so its warnings are shown
        // directly.
        if (!result.IsRunwayBounded && !result.HasViolation)
        {
            _warningsService.ValidateOwningDayRunway(result);
            return;
        }

        if (_selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Game, result.HasViolation))
        {
            _warningsService.ClearTimeRangeWarningIfNeeded();
        }
        else
        {
            _warningsService.ValidateOwningDayRunway(result);
        }
    }

    /// <summary>
    /// Returns true only when the interruption took over and was not deferred to a self-enforcing
    /// game; false lets the normal checks run.
    /// </summary>
    private bool TryApplyScheduledInterruptionEnforcement(bool isGame)
    {
        if (_scheduledInterruptionEnforcementService is null
            || !TryGetOwningDayScope(out var userId, out var familyId))
        {
            return false;
        }

        var evaluation = _scheduledInterruptionEnforcementService.Evaluate(
            userId,
            familyId,
            isGame,
            _trustedTimeProvider.UtcNow);

        var deferShutdown = ScheduledInterruptionHandoff.TakesOverEnforcement(evaluation)
            && _selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Game, isLimitViolated: true);

        if (!ScheduledInterruptionHandoff.ApplyToWarnings(
                _warningsService,
                evaluation,
                _trustedTimeProvider.UtcNow,
                deferShutdown))
        {
            return false;
        }

        // Compliance marks a violation only when the shutdown is not deferred.
        _enforcementComplianceService.UpdateGameCompliance(!deferShutdown);
        return !deferShutdown;
    }

    /// <summary>
    /// Prefers the family-member user id and falls back to the OId; both user and family ids must
    /// be non-blank.
    /// </summary>
    private bool TryGetOwningDayScope(out string userId, out string familyId)
    {
        userId = _currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrWhiteSpace(userId))
        {
            userId = _currentUserService.GetOId();
        }

        familyId = _currentUserService.GetFamilyId();
        return !string.IsNullOrWhiteSpace(userId) && !string.IsNullOrWhiteSpace(familyId);
    }

    /// <summary>
    /// Game time reaches the server as the tracker's closed sessions, and the screen-time tracker's
    /// sync already brings the stored totals of both kinds in step with the server (a second
    /// database sync here would upload the same screen-time delta twice), so this only re-reads the
    /// stored game time.
    /// </summary>
    public override void SyncTime()
    {
        Data.TimeUsed = GetStoredGameTime();
    }

    /// <summary>
    /// Only authenticated children with a family role get limits; if no game limit exists for
    /// today, previous values and HasLoadedLimits stay unchanged.
    /// </summary>
    public async override Task GetLimits()
    {
        if (_authService.GetIsUserAuthenticated() && _currentUserService.HasFamilyRole() && _currentUserService.IsChild())
        {
            var previousLimit = Data.TimeLimit;
            var previousRange = Data.TimeRange;

            // Today's game limit on the family policy day, with approved time extensions added.
            var gameLimit = await _usageLimitsProvider.GetTodaysGameLimitAsync();

            if (gameLimit is not null)
            {
                // Answered from the provider's cache that the call above filled; only the two
                // switches are read from it.
                var usageLimits = await _usageLimitsProvider.GetUsageLimitsAsync(
                    _currentUserService.GetUserId(),
                    _currentUserService.GetFamilyId(),
                    _currentUserService.GetFamilyUserId());

                Data.HasLoadedLimits = true;
                // A disabled daily limit becomes NoDailyLimit and disabled allowed hours become
                // null, so later checks treat them as absent.
                Data.TimeLimit = (usageLimits?.DailyLimitEnabled ?? true) ? gameLimit.TimeLimit : Core.Models.Family.FamilyMemberUsageLimits.NoDailyLimit;
                Data.TimeRange = (usageLimits?.AllowedHoursEnabled ?? true) ? gameLimit.TimeRange : null;
                RefreshProgressDisplay();

                // Subscribers are notified only when the effective limit or range actually
                // changed.
                if (previousLimit != Data.TimeLimit || !TimeRangesEqual(previousRange, Data.TimeRange))
                {
                    _eventAggregatorService?.Publish(new LimitScheduleChangedMessage("Game"));
                }

                await base.GetLimits();
            }
        }
    }

    /// <summary>
    /// Two null ranges are equal; one null is unequal; otherwise only start and end times are
    /// compared.
    /// </summary>
    private static bool TimeRangesEqual(Core.Models.Family.TimeRange? left, Core.Models.Family.TimeRange? right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return left.StartTime == right.StartTime
            && left.EndTime == right.EndTime;
    }

    protected override UsageType GetUsageType() => UsageType.Game;
}
