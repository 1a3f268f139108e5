/*
 * Turns usage measurements into warning text, toasts, fullscreen cards, parent notifications and
 * shutdowns for one usage type, with concrete subclasses supplying the activity types, usage type
 * and time-bank key through abstract hooks. Callers drive it on each tick through ValidateWarning
 * for remaining quota, ValidateOwningDayRunway for an overnight result, ValidateTimeRange or
 * ValidateShutdown for allowed hours, and ValidateScheduledInterruption. The quota and runway
 * paths re-read settings into Data before deciding. Latch flags and minute-bucket sets held in
 * fields make each notification fire once per episode, and are cleared when the condition ends.
 * Repeated ticks inside a violation escalate to EnforceShutdown. For a child, exhaustion can be
 * handed to a time-bank offer flow whose callback reruns the same exhaustion hard stop.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Services;
using AlriTra.Core.Services.Classification;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Helpers.UsageWarnings;
using System.Collections.Generic;

namespace AlriTra.Services.Warnings;

public abstract class BaseWarningsService : IWarningsService
{
    /// <summary>
    /// These hooks decide whether the current user takes the child time-bank path and give the key
    /// shared with the time-bank coordinator, which also forms part of the cascade notice key. They
    /// also give the activity and usage types used in shutdown calls, messages and parent
    /// notifications.
    /// </summary>
    protected abstract bool IsChildUserForTimeBankFlow();

    protected abstract string GetTimeBankLimitTypeKey();

    protected abstract ActivityType GetTimeLimitActivityType();

    protected abstract ActivityType GetTimeRangeActivityType();

    protected abstract UsageType GetUsageType();
    private readonly IUsageSettingsService _settingsService;
    private readonly IUsageWarnings _usageWarnings;
    private readonly IAppNotificationService _appNotificationService;
    private readonly IFullscreenNotificationService _fullscreenNotificationService;
    private readonly INotificationApiClient _notificationApiClient;
    /// <summary>
    /// Holds the settings and the visible warning state. It is replaced only in the constructor and
    /// is mutated in place by settings fetches and by SetWarningText.
    /// </summary>
    public WarningsData Data { get; private set; }

    protected readonly IActiveWindowTrackingService _activeWindowTrackingService;

    private readonly IChildTimeBankOfferCoordinator? _childTimeBankOfferCoordinator;

    protected readonly IRequestMoreTimeService _requestMoreTimeService;

    protected readonly ICurrentUserService _currentUserService;

    private readonly ISelfEnforcingGameService? _selfEnforcingGameService;

    private readonly ITimeBankPauseToastNotifier? _timeBankPauseToastNotifier;

    /// <summary>
    /// Minute buckets, taken as the ceiling of remaining minutes, that have already been shown to
    /// the user. For example, 4.2 minutes left falls in bucket 5, so later ticks in the same minute
    /// show nothing. The set is cleared when remaining time leaves the warning window or the runway
    /// becomes unbounded.
    /// </summary>
    private readonly HashSet<int> _notifiedThresholds = new();
    /// <summary>
    /// Same buckets for parent notifications, kept apart because a bucket is recorded only once a
    /// send was started. A tick without a genuine app name therefore leaves the bucket open and
    /// retries on the next tick.
    /// </summary>
    private readonly HashSet<int> _parentNotifiedThresholds = new();
    private readonly ITimeRangeChecker _timeRangeChecker;
    private readonly IScheduledInterruptionNotificationCoordinator? _scheduledInterruptionNotificationCoordinator;

    /// <summary>
    /// Once-per-episode latches. Exhaustion latches reset when remaining time turns positive or the
    /// runway becomes unbounded. Schedule-violation latches reset when the time is back in range.
    /// Scheduled-interruption latches reset when the occurrence key changes or the interruption
    /// ends.
    /// </summary>
    private bool _exhaustionNotified;
    private bool _exhaustionParentNotified;
    private bool _scheduleViolationNotified;
    private bool _scheduleViolationParentNotified;
    private string? _scheduledInterruptionOccurrenceKey;
    private bool _scheduledInterruptionNotified;
    private bool _scheduledInterruptionReminderNotified;
    private bool _scheduledInterruptionWarningActive;
    // Suppress ONLY the escalating pre-limit fullscreen; the main per-minute
    // owning-day toast below is untouched. Reset on a new owning day.
    private bool _leadTimeFullscreenShown;

    // Once-per-cascade-edge notice. The key is the charging day that is taking
    // over; it changes the instant the cascade flips, so the card is shown
    // exactly once per handoff. Null when no notice has been shown yet.
    private string? _lastCascadeFlipNoticeKey;

    /// <summary>
    /// Only timeRangeChecker is rejected when null; the other optional dependencies are stored as
    /// given, and later code checks them for null where it uses them. FetchUsagesSettings runs here
    /// as a virtual call, so a subclass override executes before its own constructor body has
    /// assigned its fields.
    /// </summary>
    public BaseWarningsService(
        IUsageSettingsService settingsService,
        IUsageWarnings usageWarnings,
        IAppNotificationService appNotificationService,
        IFullscreenNotificationService fullscreenNotificationService,
        ITimeRangeChecker timeRangeChecker,
        IScheduledInterruptionNotificationCoordinator? scheduledInterruptionNotificationCoordinator = null,
        INotificationApiClient? notificationApiClient = null,
        IActiveWindowTrackingService? activeWindowTrackingService = null,
        IChildTimeBankOfferCoordinator? childTimeBankOfferCoordinator = null,
        IRequestMoreTimeService? requestMoreTimeService = null,
        ICurrentUserService? currentUserService = null,
        ISelfEnforcingGameService? selfEnforcingGameService = null,
        ITimeBankPauseToastNotifier? timeBankPauseToastNotifier = null
        )
    {
        _settingsService = settingsService;
        _usageWarnings = usageWarnings;
        _appNotificationService = appNotificationService;
        _fullscreenNotificationService = fullscreenNotificationService;
        _notificationApiClient = notificationApiClient!;
        _activeWindowTrackingService = activeWindowTrackingService!;
        _childTimeBankOfferCoordinator = childTimeBankOfferCoordinator;
        _requestMoreTimeService = requestMoreTimeService!;
        _currentUserService = currentUserService!;
        _selfEnforcingGameService = selfEnforcingGameService;
        _timeBankPauseToastNotifier = timeBankPauseToastNotifier;
        _timeRangeChecker = timeRangeChecker ?? throw new ArgumentNullException(nameof(timeRangeChecker));
        _scheduledInterruptionNotificationCoordinator = scheduledInterruptionNotificationCoordinator;

        // Data must exist before FetchUsagesSettings runs, because that method writes into it.
        Data = new WarningsData();

        FetchUsagesSettings();
    }

    public abstract void FetchUsagesSettings();

    /// <summary>
    /// Settings are refreshed first so that WarningMinutes, WarningBeforeTimeIsUp and
    /// IsForceShutDown reflect the current user before the decision is made.
    /// </summary>
    public void ValidateWarning(TimeSpan timeLimit, TimeSpan timeUsed)
    {
        FetchUsagesSettings();
        ValidateWarningCore(timeLimit, timeUsed);
    }

    /// <summary>
    /// Picks one of three bands by remaining minutes. At or below zero the limit is exhausted,
    /// inside the warning window a warning is shown, and otherwise all warning state is cleared.
    /// </summary>
    private void ValidateWarningCore(TimeSpan timeLimit, TimeSpan timeUsed)
    {
        // Fractional minutes: for example, a 2 h limit with 1 h 56 min 30 s used gives 3.5.
        double remainingTime = (timeLimit - timeUsed).TotalMinutes;

        // Any positive remainder ends an exhaustion episode, so a later exhaustion notifies again
        // and the coordinator may offer the time bank again.
        if (remainingTime > 0)
        {
            _childTimeBankOfferCoordinator?.ResetExhaustionLatch(GetTimeBankLimitTypeKey());
            _exhaustionNotified = false;
            _exhaustionParentNotified = false;
        }

        // With warnings disabled, a positive remainder falls through to the clearing branch even
        // inside the window. Exhaustion is still handled either way.
        bool shouldWarn = remainingTime <= Data.WarningMinutes && Data.WarningBeforeTimeIsUp;

        if (remainingTime <= 0)
        {
            if (_childTimeBankOfferCoordinator != null && IsChildUserForTimeBankFlow())
            {
                // Whole overage minutes, rounded up and never negative: for example, a limit of 60
                // with 61.2 used gives 2.
                int overageMinutes = (int)Math.Max(0, Math.Ceiling(timeUsed.TotalMinutes - timeLimit.TotalMinutes));
                // The coordinator takes over from here. The callback lets it run the ordinary
                // exhaustion hard stop with this limit.
                _childTimeBankOfferCoordinator.BeginOfferFlow(
                    GetTimeBankLimitTypeKey(),
                    overageMinutes,
                    () =>
                    {
                        RunTimeLimitExhaustionHardStop(timeLimit);
                        return Task.CompletedTask;
                    });
                // While a time-bank continuation is running, the banner is hidden instead of
                // showing exhaustion text.
                if (_childTimeBankOfferCoordinator.IsTimeBankContinuationActive(GetTimeBankLimitTypeKey()))
                {
                    SetWarningText(string.Empty, false);
                }

                // The child path returns without a direct hard stop; the hard stop happens only
                // through the coordinator's callback.
                return;
            }

            RunTimeLimitExhaustionHardStop(timeLimit);
        }
        else if (shouldWarn)
        {
            // The text is rebuilt on every tick so the visible countdown tracks the minute, and
            // the force-shutdown check receives the same remaining time.
            string warningText = _usageWarnings.GetWarningText(remainingTime, Data.WarningMinutes, Data.IsForceShutDown);
            SetWarningText(warningText, true);
            _usageWarnings.ValidateForceShutdown(remainingTime, Data.IsForceShutDown, GetTimeLimitActivityType());

            // Examples: 4.2 gives bucket 5, 0.3 gives bucket 1, and 12.0 gives bucket 12.
            int thresholdBucket = (int)Math.Ceiling(remainingTime);

            // In the last five minutes there is one toast per bucket. A child with the request
            // service gets the request-more-time variant; everyone else gets the critical
            // notification, which is a toast plus a fullscreen card if enabled.
            if (remainingTime <= 5.0)
            {
                if (!_notifiedThresholds.Contains(thresholdBucket))
                {
                    _notifiedThresholds.Add(thresholdBucket);
                    if (_currentUserService?.IsChild() == true && _requestMoreTimeService != null)
                    {
                        ShowNotificationWithRequestMoreTime(warningText);
                    }
                    else
                    {
                        ShowNotification(warningText, true);
                    }
                }

                if (!_parentNotifiedThresholds.Contains(thresholdBucket))
                {
                    // The bucket is recorded only when the name was genuine and a send was
                    // started, so ticks with no recognizable foreground app keep retrying.
                    if (TrySendParentNotification(GetCurrentAppName(), remainingTime, GetUsageType().ToString()))
                    {
                        _parentNotifiedThresholds.Add(thresholdBucket);
                    }
                }
            }
            else
            {
                // Exactly one pre-limit fullscreen per owning day — the
                // escalating Warning tier. The main owning-day toast above
                // renders from the very first minute regardless.
                bool thresholdsArmed = _usageWarnings.HasWarningBeenReached(remainingTime, Data.WarningMinutes, true)
                    && !_notifiedThresholds.Contains(thresholdBucket);

                // The first warning tick above five minutes shows a critical notification whether
                // or not HasWarningBeenReached agrees. Later buckets show only non-critical
                // toasts, and only when that helper reports a threshold. For example, with a
                // 15-minute window, 14.6 left fires the fullscreen card for bucket 15.
                if (!_leadTimeFullscreenShown)
                {
                    _leadTimeFullscreenShown = true;
                    _notifiedThresholds.Add(thresholdBucket);
                    ShowNotification(warningText, true);
                }
                else if (thresholdsArmed)
                {
                    _notifiedThresholds.Add(thresholdBucket);
                    ShowNotification(warningText, false);
                }
            }
        }
        else
        {
            // Leaving the window resets both bucket sets, so a later approach to the limit
            // notifies again from scratch.
            SetWarningText(string.Empty, false);
            _notifiedThresholds.Clear();
            _parentNotifiedThresholds.Clear();
            // Fresh owning day: the next crossing may show its one fullscreen.
            _leadTimeFullscreenShown = false;
        }
    }

    /// <summary>
    /// Owning-day variant: the overnight result supplies the remaining runway and any violation in
    /// place of a limit and usage. Its force-shutdown choice overrides the user setting for this
    /// call only.
    /// </summary>
    public void ValidateOwningDayRunway(OvernightEnforcementResult result)
    {
        FetchUsagesSettings();

        // "50 min left today — continuing with tomorrow's allowance in 10
        // min." Shown once per cascade edge.
        ShowCascadeFlipNoticeIfNeeded(result.ChargingDay, result.ChargingDayFlipsIn);

        // A pausing wall notifies its durable toast before the warning
        // handling below.
        NotifyTimeBankPauseIfNew(result);

        // With no bound and no violation, everything returns to idle, including the exhaustion
        // latches, so the next bounded episode starts fresh.
        if (!result.IsRunwayBounded && !result.HasViolation)
        {
            SetWarningText(string.Empty, false);
            _notifiedThresholds.Clear();
            _parentNotifiedThresholds.Clear();
            _leadTimeFullscreenShown = false;
            _exhaustionNotified = false;
            _exhaustionParentNotified = false;
            return;
        }

        // A paused time bank clears any running continuation for this limit type, so the
        // continuation check below does not hide the warning.
        if (result.TimeBankPaused)
        {
            if (_childTimeBankOfferCoordinator?.IsTimeBankContinuationActive(GetTimeBankLimitTypeKey()) == true)
            {
                _childTimeBankOfferCoordinator.ClearTimeBankContinuation(GetTimeBankLimitTypeKey());
            }
        }

        // When a continuation is active and allowed hours are not the binding rule, the time bank
        // covers this usage and the warning is hidden. Allowed-hours limits still go through.
        if (result.BindingConstraint != OwningDayBindingConstraint.AllowedHours &&
            _childTimeBankOfferCoordinator?.IsTimeBankContinuationActive(GetTimeBankLimitTypeKey()) == true)
        {
            SetWarningText(string.Empty, false);
            return;
        }

        // Data.IsForceShutDown is swapped for this evaluation and restored in finally, so the
        // stored user setting survives a result-specific choice even if a step throws.
        bool previousForceShutdown = Data.IsForceShutDown;
        Data.IsForceShutDown = result.ShouldForceShutdown;
        try
        {
            // The time bank is offered only when the runway is gone, hours are not the binding
            // rule, the result allows starting one, a coordinator exists and the user is a child.
            // Overage is passed as 0 because a runway carries no usage total.
            if ((result.HasViolation || result.RemainingRunway <= TimeSpan.Zero) &&
                result.BindingConstraint != OwningDayBindingConstraint.AllowedHours &&
                result.CanStartTimeBank &&
                _childTimeBankOfferCoordinator != null &&
                IsChildUserForTimeBankFlow())
            {
                // The callback carries result.ShouldForceShutdown itself, because the override set
                // above is undone when this method exits.
                _childTimeBankOfferCoordinator.BeginOfferFlow(
                    GetTimeBankLimitTypeKey(),
                    0,
                    () => RunOwningDayHardStopAsync(result.ShouldForceShutdown));
                return;
            }

            if (result.HasViolation || result.RemainingRunway <= TimeSpan.Zero)
            {
                // Passing TimeSpan.Zero makes the message state a limit of 0 hours.
                RunTimeLimitExhaustionHardStop(TimeSpan.Zero);
                return;
            }

            // Reuses the quota bands by treating the runway as the limit and zero as used, so
            // remaining minutes equal the runway. For example, a 4.5-minute runway produces the
            // bucket 5 toast.
            ValidateWarningCore(result.RemainingRunway, TimeSpan.Zero);
        }
        finally
        {
            Data.IsForceShutDown = previousForceShutdown;
        }
    }

    public string GetTimeRangeMessage(TimeRange timeRange)
    {
        return _usageWarnings.GetTimeRangeMessage(timeRange);
    }

    /// <summary>
    /// Returns the literal "Unknown App" when the tracker is absent, returns a blank or self name,
    /// or throws. That literal is the value IsGenuineAppName and SendParentNotification reject.
    /// </summary>
    protected virtual string GetCurrentAppName()
    {
        try
        {
            var appName = _activeWindowTrackingService?.GetCurrentApp();
            if (!string.IsNullOrWhiteSpace(appName) &&
                !SelfIdentityPolicy.IdentifiesSelf(appName))
            {
                return appName;
            }

            return "Unknown App";
        }
        catch
        {
            return "Unknown App";
        }
    }

    /// <summary>
    /// Unlike GetCurrentAppName, this does not catch a tracker exception, and a rejected name is
    /// returned as empty together with false.
    /// </summary>
    protected bool TryResolveGenuineAppName(out string appName)
    {
        appName = _activeWindowTrackingService?.GetCurrentApp() ?? string.Empty;
        if (!IsGenuineAppName(appName))
        {
            appName = string.Empty;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sent once per schedule violation. The latch takes the send result, so a tick without a
    /// genuine app name leaves it unset and the next tick retries.
    /// </summary>
    private void TrySendScheduleViolationParentNotification(TimeRange timeRange)
    {
        if (_scheduleViolationParentNotified ||
            !TryResolveGenuineAppName(out var appName))
        {
            return;
        }

        _scheduleViolationParentNotified = TrySendParentNotification(
            appName,
            0,
            GetUsageType().ToString(),
            "OutsideAllowedHours",
            timeRange.Start,
            timeRange.End);
    }

    public void Shutdown(ActivityType activityType, string message)
    {
        _usageWarnings.Shutdown(activityType, message);
    }

    protected void GenerateWarningText(double remainingTime)
    {
        string warningText = _usageWarnings.GetWarningText(
            remainingTime,
            Data.WarningMinutes,
            Data.IsForceShutDown);

        SetWarningText(warningText, true);
    }

    /// <summary>
    /// Clears only when the visible text looks like a range message, so a time-limit or
    /// interruption warning is left in place.
    /// </summary>
    public void ClearTimeRangeWarningIfNeeded()
    {
        if (!IsScheduleRangeWarningText(Data.WarningText))
        {
            return;
        }

        SetWarningText(string.Empty, false);
        _scheduleViolationNotified = false;
        _scheduleViolationParentNotified = false;
    }

    /// <summary>
    /// Detection is by case-insensitive substring of the current text, so changing the wording of
    /// range messages changes what counts as one here.
    /// </summary>
    private static bool IsScheduleRangeWarningText(string? warningText)
    {
        return warningText?.Contains("out of range", StringComparison.OrdinalIgnoreCase) == true ||
               warningText?.Contains("allowed between", StringComparison.OrdinalIgnoreCase) == true ||
               warningText?.Contains("time out of range", StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>
    /// Hides the banner only if it was set for an interruption, then forgets the occurrence so the
    /// next one notifies anew.
    /// </summary>
    private void ResetScheduledInterruptionStateIfNeeded()
    {
        if (_scheduledInterruptionWarningActive)
        {
            SetWarningText(string.Empty, false);
            _scheduledInterruptionWarningActive = false;
        }

        _scheduledInterruptionOccurrenceKey = null;
        _scheduledInterruptionNotified = false;
        _scheduledInterruptionReminderNotified = false;
    }

    private void ResetScheduleViolationStateIfNeeded()
    {
        if (IsScheduleRangeWarningText(Data.WarningText))
        {
            SetWarningText(string.Empty, false);
        }

        _scheduleViolationNotified = false;
        _scheduleViolationParentNotified = false;
    }

    /// <summary>
    /// Every write of the visible warning state goes through here, which lets an override refresh
    /// the UI.
    /// </summary>
    protected virtual void SetWarningText(string? warningText, bool isWarningTextVisible)
    {
        Data.WarningText = warningText;
        Data.IsWarningTextVisible = isWarningTextVisible;
    }

    /// <summary>
    /// The toast always shows. The fullscreen card needs both isCritical and the
    /// FullscreenNotificationsEnabled setting, which defaults to true when unset.
    /// </summary>
    protected void ShowNotification(string message, bool isCritical)
    {
        _appNotificationService.ShowCustomNotification(message);
        
        // Check if fullscreen notifications are enabled
        var fullscreenEnabled = _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true);
        
        if (isCritical && fullscreenEnabled)
        {
            _fullscreenNotificationService.ShowFullscreenNotification(message);
        }
    }

    /// <summary>
    /// The toast task is not awaited. If it faults, the exceptions are flattened and each one goes
    /// to LogWarningNotificationFailure. The fullscreen card's button starts a request-more-time
    /// creation that is also not awaited.
    /// </summary>
    private void ShowNotificationWithRequestMoreTime(string message)
    {
        var usageType = ToCanonicalLimitType(GetUsageType());
        _ = _appNotificationService.ShowCriticalWarningWithRequestMoreTimeAsync(message, usageType)
            .ContinueWith(t =>
            {
                if (t.Exception == null) return;
                foreach (var ex in t.Exception.Flatten().InnerExceptions)
                {
                    LogWarningNotificationFailure(ex, message, usageType);
                }
            }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

        var fullscreenEnabled = _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true);
        if (fullscreenEnabled)
        {
            _fullscreenNotificationService.ShowFullscreenNotificationWithAction(message, "Request More Time", () =>
            {
                _ = _appNotificationService.TryCreateRequestMoreTimeAsync(usageType, "Requested from time warning");
            });
        }
    }

    /// <summary>
    /// Empty by default, so toast failures go unrecorded unless a subclass overrides this.
    /// </summary>
    protected virtual void LogWarningNotificationFailure(Exception exception, string message, string usageType)
    {
    }

    /// <summary>
    /// The text is set on every call. The parent is notified until a send is started. The first
    /// call either shuts down, when forced, or shows a critical notification; later calls only
    /// re-enforce shutdown when forced. For example, a 1.5 h game limit gives "Game time limit of
    /// 1.5 hours has been reached."
    /// </summary>
    private void RunTimeLimitExhaustionHardStop(TimeSpan timeLimit)
    {
        string usageName = GetUsageType() == UsageType.Game ? "Game time" : "Screen time";
        string finalMessage = $"{usageName} limit of {timeLimit.TotalHours} hours has been reached.";
        SetWarningText(finalMessage, true);

        if (!_exhaustionParentNotified)
        {
            _exhaustionParentNotified = TrySendParentNotification(GetCurrentAppName(), 0, GetUsageType().ToString(), "QuotaExhausted");
        }

        if (!_exhaustionNotified)
        {
            _exhaustionNotified = true;
            if (Data.IsForceShutDown)
            {
                _usageWarnings.Shutdown(GetTimeLimitActivityType(), finalMessage);
                return;
            }
            ShowNotification(finalMessage, true);
            return;
        }

        if (Data.IsForceShutDown)
        {
            _usageWarnings.EnforceShutdown(GetTimeLimitActivityType(), finalMessage);
        }
    }

    /// <summary>
    /// For a child with a coordinator, any active supplement is added after a blank line; otherwise
    /// the message is returned unchanged.
    /// </summary>
    private string AppendScheduleEndTimeBankNote(string baseMessage)
    {
        if (_childTimeBankOfferCoordinator == null || !IsChildUserForTimeBankFlow())
        {
            return baseMessage;
        }

        string supplement = _childTimeBankOfferCoordinator.GetScheduleEndSupplementIfActive(GetTimeBankLimitTypeKey());
        if (!string.IsNullOrEmpty(supplement))
        {
            return baseMessage + "\n\n" + supplement;
        }

        return baseMessage;
    }

    /// <summary>
    /// Shuts down whatever the force-shutdown setting says. The first out-of-range tick calls
    /// Shutdown and later ticks call EnforceShutdown. Returning to the allowed range resets the
    /// latches.
    /// </summary>
    public void ValidateShutdown(TimeRange timeRange)
    {
        if (!_timeRangeChecker.IsTimeInRange(timeRange))
        {
            string baseMessage = GetTimeRangeMessage(timeRange);
            string message = AppendScheduleEndTimeBankNote(baseMessage);
            SetWarningText(message, true);

            ActivityType activityType = GetTimeRangeActivityType();
            TrySendScheduleViolationParentNotification(timeRange);
            if (!_scheduleViolationNotified)
            {
                _scheduleViolationNotified = true;
                _usageWarnings.Shutdown(activityType, message);
                return;
            }

            _usageWarnings.EnforceShutdown(activityType, message);
            return;
        }

        ResetScheduleViolationStateIfNeeded();
    }

    /// <summary>
    /// Like ValidateShutdown, but honours IsForceShutDown. Without it, the first tick shows a
    /// critical notification and later ticks only keep the text. A null range counts as no schedule
    /// and clears any range warning.
    /// </summary>
    public void ValidateTimeRange(TimeRange timeRange)
    {
        if (timeRange == null)
        {
            ResetScheduleViolationStateIfNeeded();
            return;
        }

        if (!_timeRangeChecker.IsTimeInRange(timeRange))
        {
            string baseMessage = GetTimeRangeMessage(timeRange);
            string message = AppendScheduleEndTimeBankNote(baseMessage);
            SetWarningText(message, true);

            ActivityType activityType = GetTimeRangeActivityType();
            TrySendScheduleViolationParentNotification(timeRange);
            if (!_scheduleViolationNotified)
            {
                _scheduleViolationNotified = true;
                if (Data.IsForceShutDown)
                {
                    _usageWarnings.Shutdown(activityType, message);
                    return;
                }

                ShowNotification(message, true);
                return;
            }

            if (Data.IsForceShutDown)
            {
                _usageWarnings.EnforceShutdown(activityType, message);
                return;
            }
            return;
        }

        ResetScheduleViolationStateIfNeeded();
    }

    /// <summary>
    /// The occurrence key falls back from OccurrenceKey to RuleTitle to Reason, and a change of key
    /// resets the latches so a new occurrence notifies again. Reminder and informational
    /// evaluations each show one non-critical toast. Others notify or shut down once, then
    /// re-enforce shutdown on each tick when forced.
    /// </summary>
    public void ValidateScheduledInterruption(ScheduledInterruptionEvaluation evaluation, DateTime? claimUtc = null)
    {
        if (!evaluation.IsActive)
        {
            ResetScheduledInterruptionStateIfNeeded();
            return;
        }

        string occurrenceKey = evaluation.OccurrenceKey ?? evaluation.RuleTitle ?? evaluation.Reason;
        if (!string.Equals(_scheduledInterruptionOccurrenceKey, occurrenceKey, StringComparison.Ordinal))
        {
            ResetScheduledInterruptionStateIfNeeded();
            _scheduledInterruptionOccurrenceKey = occurrenceKey;
        }

        string message = evaluation.Reason ?? evaluation.RuleTitle ?? "Scheduled break";
        _scheduledInterruptionWarningActive = true;
        SetWarningText(message, true);

        ActivityType activityType = GetTimeRangeActivityType();

        if (evaluation.IsReminderOnly)
        {
            if (!_scheduledInterruptionReminderNotified)
            {
                _scheduledInterruptionReminderNotified = true;
                // A refused claim suppresses the toast, but the latch is already set, so this
                // instance does not retry for the occurrence.
                if (TryClaimScheduledInterruptionNotification(evaluation, message, claimUtc ?? DateTime.UtcNow))
                {
                    ShowNotification(message, false);
                }
            }

            return;
        }

        if (evaluation.IsInformational)
        {
            if (!_scheduledInterruptionNotified)
            {
                _scheduledInterruptionNotified = true;
                if (TryClaimScheduledInterruptionNotification(evaluation, message, claimUtc ?? DateTime.UtcNow))
                {
                    ShowNotification(message, false);
                }
            }

            return;
        }

        if (!_scheduledInterruptionNotified)
        {
            _scheduledInterruptionNotified = true;
            // When forced, a won claim leads to Shutdown and a lost one to EnforceShutdown, so the
            // shutdown happens either way and only the first call's form differs.
            bool shouldPublish = TryClaimScheduledInterruptionNotification(evaluation, message, claimUtc ?? DateTime.UtcNow);

            if (evaluation.ShouldForceShutdown)
            {
                if (shouldPublish)
                {
                    _usageWarnings.Shutdown(activityType, message);
                    return;
                }

                _usageWarnings.EnforceShutdown(activityType, message);
                return;
            }

            if (shouldPublish)
            {
                ShowNotification(message, true);
            }

            return;
        }

        if (evaluation.ShouldForceShutdown)
        {
            _usageWarnings.EnforceShutdown(activityType, message);
        }
    }

    /// <summary>
    /// Without a coordinator, a user service or a family id, every claim succeeds, so notifications
    /// stay local.
    /// </summary>
    private bool TryClaimScheduledInterruptionNotification(
        ScheduledInterruptionEvaluation evaluation,
        string message,
        DateTime claimUtc)
    {
        if (_scheduledInterruptionNotificationCoordinator == null || _currentUserService == null)
        {
            return true;
        }

        var familyId = _currentUserService.GetFamilyId();
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return true;
        }

        // Only a Utc-kind value is passed through as is; any other kind is
        // relabelled as Utc.
        return _scheduledInterruptionNotificationCoordinator.TryClaimNotification(
            familyId,
            evaluation.OccurrenceKey ?? evaluation.RuleTitle ?? message,
            message,
            claimUtc.Kind == DateTimeKind.Utc
                ? claimUtc
                : DateTime.SpecifyKind(claimUtc, DateTimeKind.Utc));
    }

    /// <summary>
    /// Because this is async void, callers cannot await it or see its errors; all exceptions are
    /// swallowed inside. Nothing is sent while a self-enforcing game is in the foreground during
    /// deferral, or when the name is blank, self or "Unknown App".
    /// </summary>
    protected async void SendParentNotification(
        string gameName,
        double remainingMinutes,
        string usageType,
        string violationReason = "None",
        string? allowedStart = null,
        string? allowedEnd = null)
    {
        try
        {
            if (_selfEnforcingGameService != null &&
                _selfEnforcingGameService.SuppressParentNotificationsDuringDeferral &&
                _selfEnforcingGameService.IsSelfEnforcingGame(GetCurrentAppName()))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(gameName) ||
                SelfIdentityPolicy.IdentifiesSelf(gameName) ||
                string.Equals(gameName, "Unknown App", StringComparison.Ordinal))
            {
                return;
            }

            if (_notificationApiClient != null)
            {
                // Metadata repeats the fields as JSON, with remaining minutes rounded up: for
                // example, 4.2 becomes 5.
                var request = new AlriTra.Services.DTO.Notifications.CreateChildUsageNotificationRequest
                {
                    GameName = gameName,
                    UsageType = usageType,
                    RemainingMinutes = remainingMinutes,
                    ViolationReason = violationReason,
                    AllowedStart = allowedStart,
                    AllowedEnd = allowedEnd,
                    Metadata = System.Text.Json.JsonSerializer.Serialize(
                        new
                        {
                            app = gameName,
                            remainingMinutes = Math.Ceiling(remainingMinutes),
                            limitType = usageType,
                            reason = violationReason,
                            allowedStart,
                            allowedEnd
                        })
                };

                await _notificationApiClient.CreateChildUsageNotificationAsync(request);
            }
        }
        catch (Exception)
        {
            // Notification failures should never crash the app
        }
    }

    /// <summary>
    /// Returns true once a send has been started for a genuine name, not once it is delivered,
    /// because SendParentNotification is not awaited.
    /// </summary>
    private bool TrySendParentNotification(
        string gameName,
        double remainingMinutes,
        string usageType,
        string violationReason = "None",
        string? allowedStart = null,
        string? allowedEnd = null)
    {
        if (!IsGenuineAppName(gameName))
        {
            return false;
        }

        SendParentNotification(gameName, remainingMinutes, usageType, violationReason, allowedStart, allowedEnd);
        return true;
    }

    private static bool IsGenuineAppName(string appName)
    {
        return !string.IsNullOrWhiteSpace(appName) &&
               !SelfIdentityPolicy.IdentifiesSelf(appName) &&
               !string.Equals(appName, "Unknown App", StringComparison.Ordinal);
    }

    /// <summary>
    /// Game maps to GameTime, and every other usage type maps to ScreenTime.
    /// </summary>
    protected static string ToCanonicalLimitType(UsageType usageType)
    {
        return usageType == UsageType.Game ? "GameTime" : "ScreenTime";
    }

    /// <summary>
    /// "50 min left today — continuing with tomorrow's allowance in 10 min."
    /// Fires once per cascade edge, only when the charging day flips within
    /// the next 15 minutes.
    /// </summary>
    private void ShowCascadeFlipNoticeIfNeeded(DateOnly? chargingDay, TimeSpan? chargingDayFlipsIn)
    {
        if (chargingDay is not { } day ||
            chargingDayFlipsIn is not { } flipsIn ||
            flipsIn <= TimeSpan.Zero ||
            flipsIn > TimeSpan.FromMinutes(15))
        {
            return;
        }

        // The key joins the limit type and the charging day as yyyy-MM-dd. A new charging day or
        // another limit type shows the notice again, while repeated ticks for the same day do not.
        string key = GetTimeBankLimitTypeKey() + ":" + day.ToString("yyyy-MM-dd");
        if (string.Equals(_lastCascadeFlipNoticeKey, key, StringComparison.Ordinal))
        {
            return;
        }

        _lastCascadeFlipNoticeKey = key;
        // Rounded up with a floor of 1: for example, 9.2 minutes gives 10 and 0.1 gives 1.
        int minutesUntilFlip = Math.Max(1, (int)Math.Ceiling(flipsIn.TotalMinutes));
        ShowNotification(
            $"{day.DayOfWeek}'s allowance is nearly used. Continuing on {day.AddDays(1).DayOfWeek}'s allowance in {minutesUntilFlip} minutes.",
            isCritical: false);
    }

    /// <summary>
    /// For a child whose time-bank decision is in effect, hands the pause state
    /// to the toast notifier, which shows it once when it is new.
    /// </summary>
    private void NotifyTimeBankPauseIfNew(OvernightEnforcementResult result)
    {
        // Only server-sourced results for a child get this, and only when the notifier and user
        // service are present. The notifier decides whether the pause state is new.
        if (_timeBankPauseToastNotifier == null ||
            _currentUserService == null ||
            result.Source != OvernightDecisionSource.Server ||
            !IsChildUserForTimeBankFlow())
        {
            return;
        }

        try
        {
            string childId = _currentUserService.GetFamilyMemberUserId();
            if (string.IsNullOrWhiteSpace(childId))
            {
                return;
            }

            _timeBankPauseToastNotifier.NotifyIfNew(
                childUserId: childId,
                paused: result.TimeBankPaused,
                pausedThroughDate: result.TimeBankPausedThroughDate,
                pausedAtUtc: result.TimeBankPausedAtUtc);
        }
        catch (Exception)
        {
            // A toast is an enhancement; a dispatch failure must never crash the
            // warning tick.
        }
    }

    /// <summary>
    /// Offer-flow callback: applies the captured force-shutdown choice around the hard stop, then
    /// restores the setting. The work is synchronous, so a completed task is returned.
    /// </summary>
    private Task RunOwningDayHardStopAsync(bool forceShutdown)
    {
        bool previousForceShutdown = Data.IsForceShutDown;
        Data.IsForceShutDown = forceShutdown;
        try
        {
            RunTimeLimitExhaustionHardStop(TimeSpan.Zero);
            return Task.CompletedTask;
        }
        finally
        {
            Data.IsForceShutDown = previousForceShutdown;
        }
    }
}
