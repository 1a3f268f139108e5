/*
 * Carries out enforcement against a child account and handles the app's exit paths. Killing games
 * and issuing a logoff do nothing unless the current user is a child. A logoff first persists an
 * EnforcementState and arms a one-shot 60-second timer whose callback re-checks that state before
 * calling ExitWindowsEx, so cancelling only has to deactivate the store. The exit methods differ
 * in how much protection state they tear down before ExitApplication stops the timer, closes
 * full-trust components, stops the host and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Services.Enforcement;
using Microsoft.Extensions.Hosting;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;

namespace AlriTra.Services;

public class ApplicationService : IApplicationService
{
  public readonly IActiveWindowTrackingService _trackingService;
  private readonly IAppNotificationService _appNotificationService;
  private readonly IProcessService _processService;
  private readonly ICurrentUserService _currentUserService;
  private readonly IFullTrustService _fullTrustService;
  private readonly IActivityTrackingService _activityTrackingService;
  private readonly IEnforcementStateStore _enforcementStateStore;
  private readonly IWatchdogSuspendStore _watchdogSuspendStore;
  private readonly ISupervisionStateStore _supervisionStateStore;
  private readonly ITrustedTimeProvider _trustedTimeProvider;
  private readonly IInstalledVersionProvider _installedVersionProvider;
  private readonly ILoggerService _logger;
  private const int LogoffCountdownSeconds = 60;
  // EWX_LOGOFF (0) | EWX_FORCE (4)
  private const uint ForcedLogoffFlags = 4;
  private const string _shutDownGameMessage = "Shutting down game...";
  private const string _logOffComputerMessage = "Logging out in 1 minute...";
  /// <summary>
  /// One-shot countdown to the forced logoff; at most one exists, because starting a new one
  /// disposes the previous one first.
  /// </summary>
  private Timer? _logoffCountdownTimer;
  public string ActiveWindowTitle { get; private set; } = string.Empty;

  public ApplicationService(
    IActiveWindowTrackingService trackingService,
    IAppNotificationService appNotificationService,
    IProcessService processHelperService,
    ICurrentUserService currentUserService,
    IFullTrustService fullTrustService,
    IActivityTrackingService activityTrackingService,
    IEnforcementStateStore enforcementStateStore,
    IWatchdogSuspendStore watchdogSuspendStore,
    ISupervisionStateStore supervisionStateStore,
    ITrustedTimeProvider trustedTimeProvider,
    IInstalledVersionProvider installedVersionProvider,
    ILoggerService logger)
  {
    _trackingService = trackingService;
    _appNotificationService = appNotificationService;
    // The handler only stores the title, which ShutDownActiveGame uses in its early-exit check.
    _trackingService.ActiveWindowChanged += OnActiveWindowChanged;
    _processService = processHelperService;
    _currentUserService = currentUserService;
    _fullTrustService = fullTrustService;
    _activityTrackingService = activityTrackingService;
    _enforcementStateStore = enforcementStateStore;
    _watchdogSuspendStore = watchdogSuspendStore;
    _supervisionStateStore = supervisionStateStore;
    _trustedTimeProvider = trustedTimeProvider;
    _installedVersionProvider = installedVersionProvider;
    _logger = logger;
  }
  public void ShutDownMachine()
  {
    if (!_currentUserService.IsChild()) return;
    IssueEnforcedLogoff(showNotification: false);
  }

  public void CancelShutDownMachine() => CancelEnforcedLogoff();

  /// <summary>
  /// Deactivating the store matters as well as disposing the timer: disposing does not stop a
  /// callback that is already running, but that callback returns once IsActive is false.
  /// </summary>
  public void CancelEnforcedLogoff()
  {
    _enforcementStateStore.Deactivate();
    StopLogoffCountdownTimer();
  }

  public bool HasExistingProcess()
    => _processService.HasExistingProcess(
      ConfigurationManager.FullTrustProcesses.AlriTra);

  public void MinimizeApplication()
  {
    App.MainWindow.Minimize();
  }

  private bool HasActiveWindowTitle() => !string.IsNullOrEmpty(ActiveWindowTitle);

  /// <summary>
  /// Used when the guardian quits the tracker: cancels any pending enforced logoff,
  /// writes the watchdog suspension request and ends supervision.
  /// </summary>
  public void DisarmProtectionForAuthorizedExit()
  {
    CancelEnforcedLogoff();

    _watchdogSuspendStore.WriteSuspendRequest(
      WatchdogSuspendStore.DefaultSuspendDuration);

    _supervisionStateStore.Deactivate();
  }

  public void ExitApplicationAuthorized()
  {
    // Protection is disarmed first, so the suspension request is written and supervision is ended
    // before ExitApplication terminates the process; LogAuthorizedExit catches its own exceptions.
    DisarmProtectionForAuthorizedExit();
    LogAuthorizedExit();
    ExitApplication();
  }

  /// <summary>
  /// Used when the session does not own protection: ends supervision and exits
  /// without disarming enforcement or writing a suspension request.
  /// </summary>
  public void ExitApplicationSignedOut()
  {
    _supervisionStateStore.Deactivate();
    ExitApplication();
  }

  private void LogAuthorizedExit()
  {
    try
    {
      _logger.LogEvent(
        "AuthorizedExit",
        new Dictionary<string, string>
        {
          ["IsChild"] = _currentUserService.IsChild().ToString(),
        });
    }
    catch (Exception exception)
    {
      _logger.LogException(exception);
    }
  }

  public void ExitApplication()
  {
    try
    {
      StopLogoffCountdownTimer();
      _fullTrustService.CloseFullTrustComponents();

      // Stop the host before Environment.Exit so its queue worker cannot be killed
      // mid-drain.
      try
      {
        // Only an App instance exposes the host; with any other Application the host is left to
        // Environment.Exit.
        if (Microsoft.UI.Xaml.Application.Current is App app)
        {
          using CancellationTokenSource stopTimeout = new(TimeSpan.FromSeconds(5));
          // Blocks the calling thread for at most the 5-second token; a timeout or failure is
          // logged and the exit continues.
          app.Host.StopAsync(stopTimeout.Token).GetAwaiter().GetResult();
        }
      }
      catch (Exception exception)
      {
        _logger.LogException(exception);
      }

      // Disposed before Environment.Exit, because Exit does not return and nothing after it runs.
      _logger.Dispose();

      Environment.Exit(0);
    }
    catch (Exception exception)
    {
      _logger.LogException(exception);
    }
  }

  public void ShutDownMachine(
    ActivityType activityType,
    string message = "",
    bool showNotification = true,
    EnforcementReason reason = EnforcementReason.FamilyStopTimeViolation)
  {
    if (!_currentUserService.IsChild()) return;
    IssueEnforcedLogoff(showNotification, activityType, message, reason);
  }

  private void OnActiveWindowChanged(string windowName)
  {
    ActiveWindowTitle = windowName;
  }

  public void ShutDownActiveGame(ActivityType activityType, string message = "", bool showNotification = true)
  {
    if (!_currentUserService.IsChild()) return;

    uint? enforcementProcessId = _trackingService.GetEnforcementProcessId();
    // Returns when neither an enforcement process nor a window title is known; a title alone
    // passes this check, but only an enforcement process id leads to a kill.
    if (enforcementProcessId is null && !HasActiveWindowTitle()) return;

    if (enforcementProcessId is not null)
    {
      KillGameProcesses([(int)enforcementProcessId.Value], activityType, message, showNotification);
    }
  }

  /// <summary>
  /// Debounces activity logging so a repeat enforcement pass does not add overlapping
  /// rows. Kills still run on every request.
  /// </summary>
  private DateTime _lastKillActivityTrackUtc = DateTime.MinValue;
  private static readonly TimeSpan KillActivityDebounce = TimeSpan.FromMinutes(5);

  public void KillGameProcesses(
    IReadOnlyList<int> processIds,
    ActivityType activityType,
    string message,
    bool showNotification = true)
  {
    // An empty list returns before any notification, so no toast appears when there is nothing to
    // kill.
    if (!_currentUserService.IsChild() || processIds.Count == 0) return;

    if (showNotification)
    {
      _appNotificationService.ShowCustomNotification([message, _shutDownGameMessage], 1500);
    }

    bool anyKillSucceeded = false;
    // Duplicate ids are dropped so each process is killed once; each kill has its own try, so a
    // failed kill is logged without stopping the rest.
    foreach (int pid in processIds.Distinct())
    {
      try
      {
        _processService.KillProcessById(pid);
        anyKillSucceeded = true;
      }
      catch (Exception exception)
      {
        _logger.LogException(exception);
      }
    }

    // Tracks activity only after at least one kill worked, and at most once per five minutes of
    // system UTC time. For example, after a tracked kill at 10:00, a kill at 10:03 is not tracked
    // and one at 10:05 is. The MinValue start lets the first success track.
    if (anyKillSucceeded && (DateTime.UtcNow - _lastKillActivityTrackUtc) >= KillActivityDebounce)
    {
      _activityTrackingService.TrackActivity(activityType, message);
      _lastKillActivityTrackUtc = DateTime.UtcNow;
    }
  }

  /// <summary>
  /// Sets the full trust service as main window(so the base window gets hidden) to avoid blocking in fullscreen apps
  /// </summary>
  public void SetAsMainWindow()
  {
    try
    {
      _processService.SetProcessAsMainWindow(ConfigurationManager.FullTrustProcesses.AlriTra);
    }
    catch (Exception exception)
    {
      _logger.LogException(exception);
    }
  }

  private void IssueEnforcedLogoff(
    bool showNotification,
    ActivityType activityType = ActivityType.UNKNOWN,
    string message = "",
    EnforcementReason reason = EnforcementReason.FamilyStopTimeViolation)
  {
    // While a state for this version is active, re-issuing neither rewrites the state nor restarts
    // the timer, so repeated passes cannot push the logoff back. The notification and activity are
    // raised only on the first issue.
    bool alreadyActiveForThisVersion = IsEnforcementActiveForThisVersion();

    if (!alreadyActiveForThisVersion)
    {
      _enforcementStateStore.Activate(BuildEnforcementState(reason));
      StartLogoffCountdownTimer();
    }

    if (showNotification && !alreadyActiveForThisVersion)
    {
      _appNotificationService.ShowCustomNotification([message, _logOffComputerMessage], 1500);
      _activityTrackingService.TrackActivity(activityType, message);
    }
  }

  private bool IsEnforcementActiveForThisVersion()
  {
    EnforcementState? state = _enforcementStateStore.GetState();
    // A stored state that the resolver flags as coming from another app version counts as not
    // active, so a new state is activated and a fresh countdown starts.
    return state is not null && !EnforcementStateResolver.IsTamperFromOtherAppVersion(state, _installedVersionProvider.GetInstalledVersion());
  }

  private void StartLogoffCountdownTimer()
  {
    StopLogoffCountdownTimer();

    _logoffCountdownTimer = new Timer(
      _ =>
      {
        // Checked when the timer fires, not when it was armed: a deactivated store, or a user who
        // is no longer a child, turns the callback into a no-op.
        if (!_enforcementStateStore.IsActive || !_currentUserService.IsChild()) return;
        ExecuteSelfLogoff();
      },
      null,
      TimeSpan.FromSeconds(LogoffCountdownSeconds),
      Timeout.InfiniteTimeSpan);
  }

  private void StopLogoffCountdownTimer()
  {
    _logoffCountdownTimer?.Dispose();
    _logoffCountdownTimer = null;
  }

  private void ExecuteSelfLogoff()
  {
    try
    {
      bool success = WindowsSessionNative.ExitWindowsEx(
        ForcedLogoffFlags,
        0);

      if (!success)
      {
        // The Win32 error is read right after the failing call, before any other native call can
        // overwrite it.
        _logger.LogInformation(
          "ExitWindowsEx logoff failed. Win32={0}",
          Marshal.GetLastWin32Error());
      }
    }
    catch (Exception exception)
    {
      _logger.LogException(exception);
    }
  }

  private EnforcementState BuildEnforcementState(EnforcementReason reason)
  {
    // Stays -1 when the process's session id cannot be resolved.
    int sessionId = -1;

    if (WindowsSessionNative.ProcessIdToSessionId(
          (uint)Environment.ProcessId,
          out uint resolvedSessionId))
    {
      sessionId = (int)resolvedSessionId;
    }

    // The activation moment and local date come from trusted time, and the system clock is
    // recorded beside them. The offset is the local zone's offset at the trusted local time, e.g.
    // 120 for a zone two hours ahead of UTC.
    DateTime localNow = _trustedTimeProvider.LocalNow;

    return new EnforcementState
    {
      WindowsUserName = Environment.UserName,
      SessionId = sessionId,
      ActivatedAtUtc = _trustedTimeProvider.UtcNow,
      ActivatedAtSystemUtc = DateTime.UtcNow,
      Reason = reason,
      ActivatedOnLocalDate = _trustedTimeProvider.LocalToday,
      UtcOffsetMinutesAtActivation = (int)TimeZoneInfo.Local.GetUtcOffset(localNow).TotalMinutes,
      AppVersion = _installedVersionProvider.GetInstalledVersion()
    };
  }
}
