using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Helpers;

namespace AlriTra.Services;

/// <summary>
/// When a child's limit runs out, checks once per exhaustion whether the time bank can cover more
/// time. If it can, play continues on the time bank until the minutes it had are used up;
/// otherwise, and on every later tick of the same exhaustion, the caller's hard stop runs. State is
/// kept per limit type ("ScreenTime", "GameTime").
/// </summary>
public sealed class ChildTimeBankOfferCoordinator : IChildTimeBankOfferCoordinator
{
    private const string ScheduleEndSupplement =
        "Time Bank time can't be used outside allowed hours, so it stops here too.";

    private readonly ITimeBankService _timeBankService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAppNotificationService _appNotificationService;
    private readonly ILoggerService _logger;

    private readonly object _gate = new();
    private readonly Dictionary<string, LimitState> _states = new(StringComparer.OrdinalIgnoreCase);

    public event Action TimeBankContinuationChanged;

    public ChildTimeBankOfferCoordinator(
        ITimeBankService timeBankService,
        ICurrentUserService currentUserService,
        IAppNotificationService appNotificationService,
        ILoggerService logger)
    {
        _timeBankService = timeBankService;
        _currentUserService = currentUserService;
        _appNotificationService = appNotificationService;
        _logger = logger;
    }

    private sealed class LimitState
    {
        /// <summary>
        /// Set once the time bank has been checked for the current exhaustion.
        /// </summary>
        public bool ExhaustionLatched;
        public bool OfferInFlight;
        public bool ContinuationActive;
        /// <summary>
        /// Time the continuation may use; null when it was forced on without a known balance.
        /// </summary>
        public TimeSpan? Budget;
        public TimeSpan Used;
    }

    public void BeginOfferFlow(string limitType, int currentOverageMinutes, Func<Task> onProceedHardStop)
    {
        bool startOffer;
        lock (_gate)
        {
            var state = GetState(limitType);
            if (state.ContinuationActive || state.OfferInFlight)
            {
                return;
            }

            startOffer = !state.ExhaustionLatched;
            if (startOffer)
            {
                state.ExhaustionLatched = true;
                state.OfferInFlight = true;
            }
        }

        _ = startOffer
            ? OfferAsync(limitType, currentOverageMinutes, onProceedHardStop)
            : RunHardStopAsync(onProceedHardStop);
    }

    public bool IsTimeBankContinuationActive(string limitType)
    {
        lock (_gate)
        {
            return _states.TryGetValue(limitType, out var state) && state.ContinuationActive;
        }
    }

    public void ClearTimeBankContinuation(string limitType)
    {
        bool changed;
        lock (_gate)
        {
            changed = EndContinuation(GetState(limitType));
        }

        RaiseChangedIf(changed);
    }

    public void ForceEnableContinuation(string limitType)
    {
        bool changed;
        lock (_gate)
        {
            var state = GetState(limitType);
            changed = !state.ContinuationActive;
            state.ExhaustionLatched = true;
            state.ContinuationActive = true;
            state.Budget = null;
            state.Used = TimeSpan.Zero;
        }

        RaiseChangedIf(changed);
    }

    public string GetScheduleEndSupplementIfActive(string limitType)
        => IsTimeBankContinuationActive(limitType) ? ScheduleEndSupplement : string.Empty;

    /// <summary>
    /// Runway is back, so the exhaustion is over, and with it any continuation that served it.
    /// </summary>
    public void ResetExhaustionLatch(string limitType)
    {
        bool changed;
        lock (_gate)
        {
            var state = GetState(limitType);
            state.ExhaustionLatched = false;
            changed = EndContinuation(state);
        }

        RaiseChangedIf(changed);
    }

    /// <summary>
    /// Usage outside a continuation is not counted. The continuation ends once it has used its
    /// budget; the next offer call for that limit then runs the hard stop.
    /// </summary>
    public void RecordContinuationUsage(string limitType, TimeSpan duration)
    {
        bool changed = false;
        lock (_gate)
        {
            if (_states.TryGetValue(limitType, out var state) && state.ContinuationActive)
            {
                state.Used += duration;
                if (state.Budget is { } budget && state.Used >= budget)
                {
                    changed = EndContinuation(state);
                }
            }
        }

        RaiseChangedIf(changed);
    }

    private async Task OfferAsync(string limitType, int currentOverageMinutes, Func<Task> onProceedHardStop)
    {
        var continued = false;
        var stillExhausted = true;
        try
        {
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            var familyId = _currentUserService.GetFamilyId();
            if (!string.IsNullOrWhiteSpace(childUserId) && !string.IsNullOrWhiteSpace(familyId))
            {
                var availability = await _timeBankService.GetAvailabilityAsync(childUserId, familyId, limitType);

                // The minutes already played past the limit come out of the same balance.
                if (availability is { CanUseNow: true } && availability.AvailableMinutes > currentOverageMinutes)
                {
                    lock (_gate)
                    {
                        var state = GetState(limitType);
                        // A reset while the check ran means the exhaustion is already over.
                        if (state.ExhaustionLatched)
                        {
                            state.ContinuationActive = true;
                            state.Budget = TimeSpan.FromMinutes(availability.AvailableMinutes);
                            state.Used = TimeSpan.FromMinutes(currentOverageMinutes);
                            continued = true;
                        }
                    }

                    if (continued)
                    {
                        _appNotificationService.ShowCustomNotification(
                            ResourceExtensions.BuildTimeBankContinuationMessage(limitType, availability.AvailableMinutes));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        finally
        {
            lock (_gate)
            {
                var state = GetState(limitType);
                state.OfferInFlight = false;
                stillExhausted = state.ExhaustionLatched;
            }
        }

        if (continued)
        {
            RaiseChangedIf(true);
        }
        else if (stillExhausted)
        {
            await RunHardStopAsync(onProceedHardStop);
        }
    }

    private async Task RunHardStopAsync(Func<Task> onProceedHardStop)
    {
        try
        {
            await onProceedHardStop();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private LimitState GetState(string limitType)
    {
        if (!_states.TryGetValue(limitType, out var state))
        {
            state = new LimitState();
            _states[limitType] = state;
        }

        return state;
    }

    /// <summary>
    /// Returns whether a continuation was running.
    /// </summary>
    private static bool EndContinuation(LimitState state)
    {
        var wasActive = state.ContinuationActive;
        state.ContinuationActive = false;
        state.Budget = null;
        state.Used = TimeSpan.Zero;
        return wasActive;
    }

    private void RaiseChangedIf(bool changed)
    {
        if (changed)
        {
            TimeBankContinuationChanged?.Invoke();
        }
    }
}
