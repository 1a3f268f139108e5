/*
 * Base for services that measure a child's usage against a limit. StartTimeUpdates creates three
 * threading timers and StopTimeUpdates disposes them; each callback posts its work onto the
 * dispatcher queue captured in the constructor, so the derived FetchTimeUsed, SyncTime and
 * GetLimits run on that thread. Every 15 seconds the time used is fetched and then checked by the
 * warnings service; every 180 seconds SyncTime runs; every 30 seconds limits are re-fetched
 * through a time gate and an in-progress flag, so refreshes started here do not overlap. The
 * Update methods write progress, label and time-bank values into the shared Data object, and the
 * base GetLimits raises TimeUpdated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Core.Models.Family;
using Microsoft.UI.Dispatching;

namespace AlriTra.Services;

public abstract class BaseTimeTrackingService : ObservableRecipient, IBaseTimeTrackingService
{
    protected readonly IAuthService _authService;
    protected readonly IWarningsService _warningsService;
    /// <summary>
    /// Timer callbacks run on pool threads and post through this queue, so derived work always runs
    /// on the thread that constructed the service.
    /// </summary>
    protected readonly DispatcherQueue _dispatcherQueue;
    private Timer _timeUpdateTimer;
    private Timer _timeSyncTimer;
    private Timer _limitsRefreshTimer;
    protected readonly TimeSpan _updateInterval;
    protected readonly TimeSpan _syncInterval;

    // How often to re-fetch limits so a parent changing limits or popping
    // up play-time credit applies without an app restart.
    protected static readonly TimeSpan LimitsRefreshInterval = TimeSpan.FromSeconds(30);
    protected static readonly TimeSpan ScreenTimeIncrementInterval = TimeSpan.FromSeconds(60);
    /// <summary>
    /// MinValue makes the first gate check in RefreshLimitsIfDue pass.
    /// </summary>
    private DateTime _lastLimitsRefreshUtc = DateTime.MinValue;
    /// <summary>
    /// 0 means idle and 1 means a limits refresh is pending; it is read and written only through
    /// Interlocked.
    /// </summary>
    private int _limitsRefreshInProgress;

    public TimeUsageData Data { get; protected set; }

    public event Action TimeUpdated;

    protected BaseTimeTrackingService(IAuthService authService, IWarningsService warningsService)
    {
        _authService = authService;
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        _updateInterval = TimeSpan.FromSeconds(15);
        _syncInterval = TimeSpan.FromSeconds(180);
        Data = new TimeUsageData();
        _warningsService = warningsService;
    }

    /// <summary>
    /// Calling this again is harmless because each timer is created only while its field is null.
    /// The update and sync timers fire at once; the limits timer waits one full interval, because
    /// limits are presumably loaded when tracking starts.
    /// </summary>
    public void StartTimeUpdates()
    {
        if (_timeUpdateTimer == null)
        {
            _timeUpdateTimer = new Timer(UpdateTimeCallback, null, 0, (int)_updateInterval.TotalMilliseconds);
        }

        if (_timeSyncTimer == null)
        {
            _timeSyncTimer = new Timer(UpdateTimeSyncCallback, null, 0, (int)_syncInterval.TotalMilliseconds);
        }

        if (_limitsRefreshTimer == null)
        {
            _limitsRefreshTimer = new Timer(LimitsRefreshCallback, null, (int)LimitsRefreshInterval.TotalMilliseconds, (int)LimitsRefreshInterval.TotalMilliseconds);
        }
    }

    private void UpdateTimeCallback(object state)
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            FetchTimeUsed();

            TimeWarning();
        });
    }

    private void UpdateTimeSyncCallback(object state)
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            SyncTime();
        });
    }

    public void StopTimeUpdates()
    {
        // Dispose the refresh timer too; otherwise it keeps ticking (firing
        // GetLimits requests) after the user signs out of child mode.
        _limitsRefreshTimer?.Dispose();
        _limitsRefreshTimer = null;

        _timeSyncTimer?.Dispose();
        _timeSyncTimer = null;
        _timeUpdateTimer?.Dispose();
        _timeUpdateTimer = null;
    }

    public void UpdateTimeProgress(TimeSpan timeUsed)
    {
        // Percentage capped at 100; the divisor is at least one minute, so a zero limit cannot
        // divide by zero. Example: 30 minutes used of a 60-minute limit gives 50, and 30 minutes
        // used of a zero limit gives 100.
        Data.TimeProgress = Math.Min(1.0,
            timeUsed.TotalMinutes / Math.Max(1, Data.TimeLimit.TotalMinutes)) * 100;
    }

    public void UpdateTimeProgressText(TimeSpan timeUsed)
    {
        var timeLimit = Data.TimeLimit;

        // A limit at or above NoDailyLimit is displayed as "no limit" instead of a time.
        Data.TimeProgressText = timeLimit >= FamilyMemberUsageLimits.NoDailyLimit
            ? $"{GetUsageType()} Time: {timeUsed:hh\\:mm} / no limit "
            : $"{GetUsageType()} Time: {timeUsed:hh\\:mm} / {timeLimit:hh\\:mm} ";
    }

        public void UpdateTimeBankStatus(TimeSpan timeUsed, bool isTimeBankContinuationActive)
        {
            // The time bank counts as in use only while continuation is active and usage has
            // reached the limit.
            if (!isTimeBankContinuationActive || timeUsed < Data.TimeLimit)
            {
            Data.IsUsingTimeBank = false;
            Data.TimeBankStatusText = "";
            return;
        }

        var overflowTime = timeUsed - Data.TimeLimit;
        // Partial minutes round up. Example: a 60-minute limit with 62.5 minutes used gives 2.5
        // minutes over, shown as "3 min used"; exactly at the limit gives 0, which shows the label
        // without a count.
        var overflowMinutes = (int)Math.Ceiling(overflowTime.TotalMinutes);
        Data.IsUsingTimeBank = true;
        Data.TimeBankStatusText = overflowMinutes > 0
            ? $"Using Time Bank ({overflowMinutes} min used)"
            : "Using Time Bank";
    }

    public void UpdateTimeRange(TimeRange timeRange)
    {
        Data.TimeRange = timeRange;
    }

    public void UpdateTimeLimit(TimeSpan timeLimit)
    {
        Data.TimeLimit = timeLimit;
    }

    /// <summary>
    /// Recomputes both progress values from the stored TimeUsed, for callers that change TimeLimit
    /// or TimeUsed outside a timer tick.
    /// </summary>
    protected void RefreshProgressDisplay()
    {
        UpdateTimeProgress(Data.TimeUsed);
        UpdateTimeProgressText(Data.TimeUsed);
    }

    protected virtual void OnTimeUpdated()
    {
        TimeUpdated?.Invoke();
    }

    /// <summary>
    /// The base version only notifies listeners. Overrides fetch limits and are awaited by
    /// RefreshLimitsCoreAsync.
    /// </summary>
    public virtual Task GetLimits()
    {
        OnTimeUpdated();

        return Task.CompletedTask;
    }

    public void TriggerImmediateEvaluation()
    {
        _dispatcherQueue.TryEnqueue(() => EvaluateEnforcement());
    }

    private void LimitsRefreshCallback(object state)
    {
        _dispatcherQueue.TryEnqueue(() => RefreshLimitsIfDue());
    }

    protected void RefreshLimitsIfDue()
    {
        var now = DateTime.UtcNow;
        // Time gate: a call that comes less than LimitsRefreshInterval after the last started
        // refresh does nothing.
        if (now - _lastLimitsRefreshUtc < LimitsRefreshInterval)
        {
            return;
        }

        // Claims the in-progress flag; if a previous GetLimits is still pending, this call returns
        // without touching the timestamp.
        if (Interlocked.CompareExchange(ref _limitsRefreshInProgress, 1, 0) != 0)
        {
            return;
        }

        _lastLimitsRefreshUtc = now;
        // Not awaited so the dispatcher callback returns at once; the core method clears the flag
        // when the fetch finishes.
        _ = RefreshLimitsCoreAsync();
    }

    private async Task RefreshLimitsCoreAsync()
    {
        try
        {
            await GetLimits();
        }
        finally
        {
            // Runs even when GetLimits throws, so one failed fetch cannot block every later
            // refresh.
            Interlocked.Exchange(ref _limitsRefreshInProgress, 0);
        }
    }

    protected bool SuppressBaseTimeWarning { get; set; }

    private void TimeWarning()
    {
        // Skips the warnings service when a derived class has suppressed it or no usage has been
        // recorded yet.
        if (SuppressBaseTimeWarning || Data.TimeUsed <= TimeSpan.Zero)
            return;

        _warningsService.ValidateWarning(Data.TimeLimit, Data.TimeUsed);
    }

    public abstract void FetchTimeUsed();

    public abstract void SyncTime();

    public abstract void EvaluateEnforcement();

    protected abstract Contracts.Types.UsageType GetUsageType();
}
