/*
 * Tracks a signed-in user's screen time and enforces its limits. Each FetchTimeUsed call adds one
 * increment to the app timer once ScreenTimeIncrementInterval has passed on the trusted clock,
 * records that interval in the offline owning-day store and the time-bank continuation, then runs
 * the shared enforcement pass. EvaluateEnforcement runs the same pass without writing to the local
 * store. For children the pass tries scheduled interruptions, then owning-day decisions, then the
 * daily limit and allowed hours loaded by GetLimits, and the first that applies ends it.
 */
using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;
using AlriTra.Core.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers.Time;
using AlriTra.Events;
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Services;
public class ScreenTimeTrackingService : BaseTimeTrackingService, IScreenTimeTrackingService
{
    private readonly IAppTimerService _appTimerService;
    private readonly IUsageLimitsProvider _usageLimitsProvider;
    private readonly IFamilyUserService _familyUserService;
    private readonly IUsageSyncService _usageSyncService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IChildTimeBankOfferCoordinator _childTimeBankOfferCoordinator;
    private readonly ISelfEnforcingGameService _selfEnforcingGameService;
    private readonly IEventAggregatorService _eventAggregatorService;
    private readonly ITimeRangeChecker _timeRangeChecker;
    private readonly IEnforcementComplianceService _enforcementComplianceService;
    private readonly IEnforcementSettingsSyncService _enforcementSettingsSyncService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IOfflineOwningDayStore _offlineOwningDayStore;
    private readonly IOvernightEnforcementService _overnightEnforcementService;
    private readonly IScheduledInterruptionEnforcementService _scheduledInterruptionEnforcementService;
    private readonly IFamilyPolicyClockResolver _familyPolicyClockResolver;
    /// <summary>
    /// Built here rather than injected; Reset is called whenever the overnight service or the user
    /// scope is missing.
    /// </summary>
    private readonly OwningDayDecisionCoordinator _owningDayDecisionCoordinator = new();
    /// <summary>
    /// MinValue marks "no increment yet", so the first ShouldIncrementScreenTime check passes and
    /// GetOwningDayDecision picks the overloads without a last-increment time.
    /// </summary>
    private DateTime _lastScreenTimeIncrementUtc = DateTime.MinValue;

    public ScreenTimeTrackingService(
        IAppTimerService appTimerService,
        IAuthService authService,
        IUsageLimitsProvider usageLimitsProvider,
        IFamilyUserService familyUserService,
        IUsageSyncService usageSyncService,
        IScreenTimeWarningsService screenTimeWarningsService,
        ICurrentUserService currentUserService,
        IChildTimeBankOfferCoordinator childTimeBankOfferCoordinator,
        ISelfEnforcingGameService selfEnforcingGameService,
        ITimeRangeChecker timeRangeChecker,
        IEnforcementComplianceService enforcementComplianceService,
        IEnforcementSettingsSyncService enforcementSettingsSyncService,
        IDateTimeProvider dateTimeProvider,
        ITrustedTimeProvider trustedTimeProvider,
        IOfflineOwningDayStore? offlineOwningDayStore = null,
        IEventAggregatorService? eventAggregatorService = null,
        IOvernightEnforcementService? overnightEnforcementService = null,
        IScheduledInterruptionEnforcementService? scheduledInterruptionEnforcementService = null,
        IFamilyPolicyClockResolver? familyPolicyClockResolver = null)
        : base(authService, screenTimeWarningsService)
    {
        _appTimerService = appTimerService;
        _usageLimitsProvider = usageLimitsProvider;
        _familyUserService = familyUserService;
        _usageSyncService = usageSyncService;
        _currentUserService = currentUserService;
        _childTimeBankOfferCoordinator = childTimeBankOfferCoordinator;
        _selfEnforcingGameService = selfEnforcingGameService;
        _timeRangeChecker = timeRangeChecker;
        _enforcementComplianceService = enforcementComplianceService;
        _enforcementSettingsSyncService = enforcementSettingsSyncService;
        _dateTimeProvider = dateTimeProvider;
        _trustedTimeProvider = trustedTimeProvider;
        // The last five dependencies are optional and may be null; each use of them checks for
        // null first.
        _offlineOwningDayStore = offlineOwningDayStore;
        _eventAggregatorService = eventAggregatorService;
        _overnightEnforcementService = overnightEnforcementService;
        _scheduledInterruptionEnforcementService = scheduledInterruptionEnforcementService;
        _familyPolicyClockResolver = familyPolicyClockResolver;
        _warningsService.FetchUsagesSettings();
        // Raises the base class's SuppressBaseTimeWarning flag; this class drives its warnings
        // through _warningsService in ApplyUsageAndEnforcement.
        SuppressBaseTimeWarning = true;
    }

    public override void FetchTimeUsed()
    {
        // Signed-out users get no counting and no enforcement.
        if (!_authService.GetIsUserAuthenticated()) return;

        if (ShouldIncrementScreenTime())
        {
            // One timestamp is read so the stored last-increment time and the recorded interval
            // end agree.
            var intervalEndUtc = _trustedTimeProvider.UtcNow;
            _appTimerService.SetScreenTimeUsed();
            // The next increment waits a full interval from this call, and missed intervals are
            // not back-filled. If the interval were one minute and this ran late at 10:07:30, the
            // count rises by one and the next increment comes at 10:08:30.
            _lastScreenTimeIncrementUtc = intervalEndUtc;
            RecordCompletedScreenMinute(intervalEndUtc);
        }

        ApplyUsageAndEnforcement(_appTimerService.GetScreenTimeUsed(), syncToLocalStore: true);
    }

    public override void EvaluateEnforcement()
    {
        if (!_authService.GetIsUserAuthenticated()) return;
        // Same pass as FetchTimeUsed with the current total, but nothing is counted or written
        // locally.
        ApplyUsageAndEnforcement(_appTimerService.GetScreenTimeUsed(), syncToLocalStore: false);
    }

    private bool ShouldIncrementScreenTime()
    {
        // A trusted clock that steps backwards gives a negative difference, so no increment
        // happens until it catches up.
        return _trustedTimeProvider.UtcNow - _lastScreenTimeIncrementUtc >= ScreenTimeIncrementInterval;
    }

    private void RecordCompletedScreenMinute(DateTime intervalEndUtc)
    {
        // The family member id is preferred and the OId is the fallback, the same resolution as
        // TryGetOwningDayScope.
        var userId = _currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrWhiteSpace(userId))
        {
            userId = _currentUserService.GetOId();
        }

        var familyId = _currentUserService.GetFamilyId();
        if (!string.IsNullOrWhiteSpace(userId) && !string.IsNullOrWhiteSpace(familyId))
        {
            // Store failures are swallowed so the time-bank recording and the enforcement pass
            // still run.
            try
            {
                _offlineOwningDayStore?.AppendUsageInterval(
                    userId,
                    familyId,
                    AlriTra.Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime,
                    intervalEndUtc - ScreenTimeIncrementInterval,
                    intervalEndUtc);
            }
            catch
            {
            }
        }

        // The continuation is credited one interval on every increment, even when missing ids
        // skipped the store write.
        _childTimeBankOfferCoordinator.RecordContinuationUsage("ScreenTime", ScreenTimeIncrementInterval);
    }

    /// <summary>
    /// Display state is refreshed first for every user, while only children reach the enforcement
    /// checks. Every exit calls OnTimeUpdated and then, if requested, syncs to the local store, so
    /// any new exit should keep that pair.
    /// </summary>
    private void ApplyUsageAndEnforcement(TimeSpan timeUsed, bool syncToLocalStore)
    {
        Data.TimeUsed = timeUsed;
        UpdateTimeProgress(Data.TimeUsed);
        UpdateTimeProgressText(Data.TimeUsed);
        UpdateTimeBankStatus(
            Data.TimeUsed,
            _childTimeBankOfferCoordinator.IsTimeBankContinuationActive("ScreenTime"));

        if (_currentUserService.IsChild())
        {
            // A scheduled interruption that takes effect skips the owning-day and daily-limit
            // checks entirely.
            if (TryApplyScheduledInterruptionEnforcement(isGame: false))
            {
                OnTimeUpdated();
                if (syncToLocalStore)
                {
                    _usageSyncService.SyncScreenTimeToLocalStore(Data.TimeUsed);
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
                    _usageSyncService.SyncScreenTimeToLocalStore(Data.TimeUsed);
                }

                return;
            }

            // Until GetLimits has loaded today's limit, TimeLimit and TimeRange are not trusted
            // for enforcement.
            if (!Data.HasLoadedLimits)
            {
                OnTimeUpdated();
                if (syncToLocalStore)
                {
                    _usageSyncService.SyncScreenTimeToLocalStore(Data.TimeUsed);
                }

                return;
            }

            // Reaching the limit counts as a violation: with a 2h limit, 2h used is violated. A
            // null range means no allowed-hours rule.
            var isLimitViolated = Data.TimeUsed >= Data.TimeLimit
                || (Data.TimeRange is not null && !_timeRangeChecker.IsTimeInRange(Data.TimeRange));
            // Compliance is updated with the raw values before any deferral is decided.
            _enforcementComplianceService.UpdateScreenCompliance(Data.TimeUsed, Data.TimeLimit, Data.TimeRange);

            // While a self-enforcing game is in front, or was recently, the range warning is
            // cleared instead of raising warnings.
            if (_selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Screen, isLimitViolated))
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
            _usageSyncService.SyncScreenTimeToLocalStore(Data.TimeUsed);
        }
    }

    /// <summary>
    /// Without an overnight service or a user scope, it resets the coordinator and returns a
    /// default result. Otherwise it hands the coordinator an offline evaluator, an async evaluator
    /// and EvaluateEnforcement.
    /// </summary>
    private OvernightEnforcementResult GetOwningDayDecision()
    {
        if (_overnightEnforcementService is null
            || !TryGetOwningDayScope(out var userId, out var familyId))
        {
            _owningDayDecisionCoordinator.Reset();
            return new OvernightEnforcementResult();
        }

        return _owningDayDecisionCoordinator.GetDecision(
            userId,
            familyId,
            () => _lastScreenTimeIncrementUtc == DateTime.MinValue
                ? _overnightEnforcementService.EvaluateOffline(
                    userId,
                    familyId,
                    Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime)
                : _overnightEnforcementService.EvaluateOffline(
                    userId,
                    familyId,
                    Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime,
                    _lastScreenTimeIncrementUtc),
            () => _lastScreenTimeIncrementUtc == DateTime.MinValue
                ? _overnightEnforcementService.EvaluateAsync(
                    userId,
                    familyId,
                    Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime)
                : _overnightEnforcementService.EvaluateAsync(
                    userId,
                    familyId,
                    Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime,
                    _lastScreenTimeIncrementUtc),
            EvaluateEnforcement);
    }

    private void ApplyOwningDayEnforcement(OvernightEnforcementResult result)
    {
        // Compliance is reported as failing only for a violation that also demands a forced
        // shutdown.
        _enforcementComplianceService.UpdateScreenCompliance(
            result.HasViolation && result.ShouldForceShutdown);

        // An unbounded runway with no violation is shown directly, without asking the game service
        // about deferral.
        if (!result.IsRunwayBounded && !result.HasViolation)
        {
            _warningsService.ValidateOwningDayRunway(result);
            return;
        }

        if (_selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Screen, result.HasViolation))
        {
            _warningsService.ClearTimeRangeWarningIfNeeded();
        }
        else
        {
            _warningsService.ValidateOwningDayRunway(result);
        }
    }

    /// <summary>
    /// Returns true only when the interruption takes over enforcement without deferral. A false
    /// return, including a deferred shutdown, lets ApplyUsageAndEnforcement go on to the owning-day
    /// and limit checks.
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

        // isLimitViolated is passed as true so the game service's foreground grace period also
        // counts here.
        var deferShutdown = ScheduledInterruptionHandoff.TakesOverEnforcement(evaluation)
            && _selfEnforcingGameService.ShouldDeferEnforcement(UsageType.Screen, isLimitViolated: true);

        if (!ScheduledInterruptionHandoff.ApplyToWarnings(
                _warningsService,
                evaluation,
                _trustedTimeProvider.UtcNow,
                deferShutdown))
        {
            return false;
        }

        // Compliance fails only when the shutdown is not deferred.
        _enforcementComplianceService.UpdateScreenCompliance(!deferShutdown);
        return !deferShutdown;
    }

    private bool TryGetOwningDayScope(out string userId, out string familyId)
    {
        userId = _currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrWhiteSpace(userId))
        {
            userId = _currentUserService.GetOId();
        }

        familyId = _currentUserService.GetFamilyId();
        // Both ids must be non-blank for a scope to exist.
        return !string.IsNullOrWhiteSpace(userId) && !string.IsNullOrWhiteSpace(familyId);
    }

    public override void SyncTime()
    {
        // The total is refreshed before syncing, and the local store is written before the
        // database.
        Data.TimeUsed = _appTimerService.GetScreenTimeUsed();
        _usageSyncService.SyncUsageToLocalStore();
        _usageSyncService.SyncUsageToDatabase();
    }

    public async override Task GetLimits()
    {
        // Limits are loaded only for a signed-in child with a family role; other users keep their
        // current Data.
        if (_authService.GetIsUserAuthenticated() && _currentUserService.HasFamilyRole() && _currentUserService.IsChild())
        {
            var previousLimit = Data.TimeLimit;
            var previousRange = Data.TimeRange;

            var userId = _currentUserService.GetUserId();
            var familyId = _currentUserService.GetFamilyId();
            var familyMemberId = _currentUserService.GetFamilyUserId();
            var usageLimits = await _usageLimitsProvider.GetUsageLimitsAsync(userId, familyId, familyMemberId);
            // Warning settings are synced even when no screen limit is returned for today.
            _enforcementSettingsSyncService.SyncFromUsageWarnings(usageLimits?.Warnings);
            var screenLimit = usageLimits?.GetTodaysScreenTimeLimit(GetPolicyDayOfWeek());

            // With no limit for today, HasLoadedLimits and the existing limit and range stay as
            // they were.
            if (screenLimit is not null)
            {
                Data.HasLoadedLimits = true;
                // A disabled daily limit becomes NoDailyLimit, and disabled allowed hours become a
                // null range.
                Data.TimeLimit = usageLimits.DailyLimitEnabled ? screenLimit.TimeLimit : Core.Models.Family.FamilyMemberUsageLimits.NoDailyLimit;
                Data.TimeRange = usageLimits.AllowedHoursEnabled ? screenLimit.TimeRange : null;
                RefreshProgressDisplay();

                // Subscribers are told only when the limit or range really changed compared with
                // the values captured above.
                if (previousLimit != Data.TimeLimit || !TimeRangesEqual(previousRange, Data.TimeRange))
                {
                    _eventAggregatorService?.Publish(new LimitScheduleChangedMessage("Screen"));
                }

                // The base class's GetLimits runs only after a screen limit was applied.
                await base.GetLimits();
            }
        }
    }

    private DayOfWeek GetPolicyDayOfWeek()
    {
        var utcNow = _trustedTimeProvider.UtcNow;
        var clock = _familyPolicyClockResolver?.Resolve(utcNow);
        // Uses the family policy clock at trusted time, and falls back to the local date when
        // there is no resolver or no clock.
        return clock?.GetDayOfWeek(utcNow) ?? _dateTimeProvider.Today.DayOfWeek;
    }

    /// <summary>
    /// Two nulls are equal, a single null is not, and otherwise only start and end times are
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

    protected override UsageType GetUsageType() => UsageType.Screen;
}
