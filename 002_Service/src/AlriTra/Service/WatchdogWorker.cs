/*
 * Runs a hosted background loop that keeps a supervised session in line. At startup it sets
 * restart-on-failure actions for the service and ACLs on the shared state directory, then waits an
 * initial delay. Each tick then promotes pending supervision-deactivation and suspend requests,
 * drops expired suspends and writes a time heartbeat. Unless a suspend is in force, it relaunches
 * the packaged main app in the console session while supervision is active. It also re-issues a
 * logoff for the enforced user's session at a throttled pace. Activation backoff, the last reissue
 * tick and per-session first-seen times are kept in fields across ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Services;
using AlriTra.Core.Services.Enforcement;
using AlriTra.Core.Services.Watchdog;
using AlriTra.Service.Services;
using Configurations;
using ConfigurationManager = Configurations.ConfigurationManager;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AlriTra.Service;

public sealed class WatchdogWorker(
	PackagedAppActivator packagedAppActivator,
	MsixInstallPathResolver pathResolver,
	IEnforcementStateStore enforcementStateStore,
	IConfiguration configuration,
	ILogger<WatchdogWorker> logger) : BackgroundService
{
	public const string ServiceName = "AlriTraService";
	/// <summary>
	/// Minimum wait after a failed or unresolvable activation. With the default 8-second interval
	/// it has already lapsed by the next tick, so it only skips ticks when the interval is under
	/// three seconds.
	/// </summary>
	private static readonly TimeSpan ActivationFailureBackoff = TimeSpan.FromSeconds(3);

	private readonly PackagedAppActivator _packagedAppActivator = packagedAppActivator;
	private readonly MsixInstallPathResolver _pathResolver = pathResolver;
	private readonly IEnforcementStateStore _enforcementStateStore = enforcementStateStore;
	private readonly WatchdogSuspendStore _watchdogSuspendRequestStore = new();
	private readonly WatchdogSuspendMirrorStore _watchdogSuspendMirrorStore = new();
	private readonly EnforcementStateMirrorStore _mirrorStore = new();
	private readonly SupervisionStateMirrorStore _supervisionMirrorStore = new();
	private readonly TrustedTimeHeartbeatStore _heartbeatStore = new();
	private readonly ILogger<WatchdogWorker> _logger = logger;
	private readonly IConfiguration _configuration = configuration;
	/// <summary>
	/// Maps each session id to the first UTC time this worker saw it. The map is passed to the
	/// logoff decision and pruned when a session disappears.
	/// </summary>
	private readonly Dictionary<int, DateTime> _sessionFirstSeenUtc = [];
	private readonly string _packageVersion = PackageVersionReader.GetPackageVersion();
	/// <summary>
	/// long.MinValue marks that no logoff has been re-issued yet. The throttle tests for it
	/// explicitly, because subtracting it from the current tick count would overflow.
	/// </summary>
	private long _lastLogoffReissueTick = long.MinValue;
	private DateTime _activationBackoffUntilUtc = DateTime.MinValue;

	[DllImport("kernel32.dll")]
	private static extern uint WTSGetActiveConsoleSessionId();

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		// Recovery and ACL setup run once, before the first delay. Both catch their own failures,
		// so startup continues.
		ConfigureServiceRecovery();
		// Defaults in seconds: 5 initial delay, 8 between ticks, 20 between logoff reissues, 90
		// logon grace, 60 countdown.
		var initialDelaySeconds = _configuration.GetValue("Watchdog:InitialDelaySeconds", 5);
		var intervalSeconds = _configuration.GetValue("Watchdog:IntervalSeconds", 8);
		var reissueIntervalSeconds = _configuration.GetValue("SessionEnforcement:ReissueIntervalSeconds", 20);
		var logonGraceSeconds = _configuration.GetValue("SessionEnforcement:LogonGraceSeconds", 90);
		var countdownSeconds = _configuration.GetValue("SessionEnforcement:CountdownSeconds", 60);

		_logger.LogInformation(
			"AlriTra watchdog service started. Interval={Interval}s InitialDelay={Delay}s",
			intervalSeconds,
			initialDelaySeconds);

		EnsureSharedStateDirectoryProvisioned();

		await Task.Delay(TimeSpan.FromSeconds(initialDelaySeconds), stoppingToken);

		while (!stoppingToken.IsCancellationRequested)
		{
			try
			{
				var utcNow = DateTime.UtcNow;
				// Promotion and expiry run before the suspend check, so a request promoted this
				// tick takes effect at once. The heartbeat is written even while suspended.
				SupervisionDeactivationPromoter.TryPromote(_supervisionMirrorStore, utcNow);
				WatchdogSuspendPromoter.TryPromote(_watchdogSuspendRequestStore, _watchdogSuspendMirrorStore, utcNow, out _);
				_watchdogSuspendMirrorStore.ClearExpired(utcNow);
				WriteTrustedTimeHeartbeat();

				if (!_watchdogSuspendMirrorStore.IsSuspended(utcNow))
				{
					if (IsSupervisionActive())
					{
						EnsureProtectedProcessesRunning();
					}

					EnforceSessionLogoffIfNeeded(reissueIntervalSeconds, logonGraceSeconds, countdownSeconds);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Watchdog tick failed.");
			}

			// This delay sits outside the try, so the cancellation exception thrown here on
			// shutdown leaves the loop instead of being logged as a tick failure.
			await Task.Delay(TimeSpan.FromSeconds(intervalSeconds), stoppingToken);
		}
	}

	private void EnsureSharedStateDirectoryProvisioned()
	{
		try
		{
			SharedStateDirectoryAcl.EnsureProvisioned();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Failed to provision shared ProgramData ACLs for AlriTra.");
		}
	}

	private void WriteTrustedTimeHeartbeat()
	{
		_heartbeatStore.WriteHeartbeat(DateTime.UtcNow);
	}

	private bool IsSupervisionActive()
	{
		var resolution = SupervisionStateResolver.Resolve(_supervisionMirrorStore);
		if (resolution.ForgedMarkerIgnored)
		{
			_logger.LogWarning(
				"Ignored forged supervision deactivation marker for user {UserName} while mirror is active.",
				resolution.State?.WindowsUserName);
		}

		if (resolution.TamperDetected)
		{
			_logger.LogWarning(
				"Supervision state file missing while mirror active for user {UserName}. Continuing keep-alive.",
				resolution.State?.WindowsUserName);
		}

		return resolution.IsActive;
	}

	private void EnsureProtectedProcessesRunning()
	{
		var sessionId = unchecked((int)WTSGetActiveConsoleSessionId());
		if (sessionId < 0)
		{
			return;
		}

		var currentProcessNames = SessionProcessQuery.GetProcessNamesInSession(sessionId);
		var requiredProcesses = new List<string>
		{
			ConfigurationManager.FullTrustProcesses.AlriTra,
			ConfigurationManager.FullTrustProcesses.Tray
		};
		var processesToLaunch = WatchdogDecisionEngine.GetProcessesToLaunch(
			requiredProcesses,
			currentProcessNames);
		if (processesToLaunch.Count == 0)
		{
			return;
		}

		var mainAppMissing = processesToLaunch.Any(processName =>
			string.Equals(processName, ConfigurationManager.FullTrustProcesses.AlriTra, StringComparison.OrdinalIgnoreCase));
		var trayMissing = processesToLaunch.Any(processName =>
			string.Equals(processName, ConfigurationManager.FullTrustProcesses.Tray, StringComparison.OrdinalIgnoreCase));

		// When both processes are missing, only the main app is activated. The tray branch runs
		// only while the main app is up.
		if (mainAppMissing)
		{
			if (DateTime.UtcNow < _activationBackoffUntilUtc)
			{
				_logger.LogDebug("Skipping packaged app activation until backoff expires at {BackoffUntilUtc:O}.", _activationBackoffUntilUtc);
				return;
			}

			var aumid = _pathResolver.ResolveAppUserModelId();
			if (string.IsNullOrWhiteSpace(aumid))
			{
				_logger.LogWarning("Could not resolve AppUserModelId for missing process {ProcessName}",
					ConfigurationManager.FullTrustProcesses.AlriTra);
				// An unresolvable id is treated like a failed activation and starts the backoff.
				_activationBackoffUntilUtc = DateTime.UtcNow.Add(ActivationFailureBackoff);
				return;
			}

			if (_packagedAppActivator.TryActivateInActiveSession(aumid))
			{
				// Success clears the backoff, so a later loss of the main app is retried on the
				// very next tick.
				_activationBackoffUntilUtc = DateTime.MinValue;
			}
			else
			{
				_activationBackoffUntilUtc = DateTime.UtcNow.Add(ActivationFailureBackoff);
			}
		}
		else if (trayMissing)
		{
			// The main app re-spawns the tray.
			_logger.LogDebug(
				"Tray process is missing while {ProcessName} is running; relying on the main app full-trust supervisor to relaunch it.",
				ConfigurationManager.FullTrustProcesses.AlriTra);
		}
	}

	private void EnforceSessionLogoffIfNeeded(int reissueIntervalSeconds, int logonGraceSeconds, int countdownSeconds)
	{
		var mirrored = _mirrorStore.ReadChildState();
		var fallback = _mirrorStore.GetMirroredState();
		// Prefers the user name from the child state and falls back to the mirrored state. The
		// name only feeds the running-app check passed to the resolver.
		var targetUser = !string.IsNullOrWhiteSpace(mirrored?.WindowsUserName)
			? mirrored?.WindowsUserName
			: fallback?.WindowsUserName;
		var childAppRunning = IsChildAppRunningForUser(targetUser);
		var resolution = EnforcementStateResolver.Resolve(_mirrorStore, DateTime.UtcNow, childAppRunning);

		// A fail-safe resolution switches enforcement off outright and skips all logoff work.
		if (resolution.Source == EnforcementResolutionSource.FailSafe)
		{
			_logger.LogInformation("Fail-safe deactivating enforcement after local day boundary.");
			_enforcementStateStore.Deactivate();
			return;
		}

		var state = resolution.State;
		if (state is null)
		{
			return;
		}

		if (resolution.ForgedMarkerIgnored)
		{
			_logger.LogWarning(
				"Ignored forged deactivation marker for user {UserName} while mirror enforcement is active.",
				state.WindowsUserName);
		}

		if (resolution.TamperDetected)
		{
			_logger.LogWarning(
				"Enforcement state file missing while mirror active for user {UserName}. Continuing enforcement.",
				state.WindowsUserName);
		}

		// Throttles reissues with the monotonic tick count, so clock changes cannot shorten or
		// stretch the gap. Example with a 20-second interval and 8-second ticks: a reissue at 0 ms
		// skips the ticks at 8000 and 16000 ms and runs again at 24000 ms.
		var ticksNow = Environment.TickCount64;
		var elapsedTicks = ticksNow - _lastLogoffReissueTick;
		if (_lastLogoffReissueTick != long.MinValue && elapsedTicks < reissueIntervalSeconds * 1000L)
		{
			return;
		}

		// Stamped before the version and user checks, so an early return below still uses up the
		// interval.
		_lastLogoffReissueTick = ticksNow;

		var utcNow = DateTime.UtcNow;

		// A state the resolver flags as armed by another package version is left alone.
		if (EnforcementStateResolver.IsTamperFromOtherAppVersion(state, _packageVersion))
		{
			_logger.LogInformation(
				"Ignoring Tamper enforcement armed by app version {ArmedVersion} after update to {PackageVersion}.",
				state.AppVersion ?? "unknown",
				_packageVersion);
			return;
		}

		if (string.IsNullOrWhiteSpace(state.WindowsUserName))
		{
			_logger.LogWarning("Enforcement flag active but state payload is missing a target user.");
			return;
		}

		var sessions = WindowsSessionEnumerator.GetSessions();
		// Runs before selection, so every current session already has a first-seen time when the
		// decision engine reads the map.
		UpdateSessionFirstSeen(sessions, utcNow);

		var countdownWindow = TimeSpan.FromSeconds(countdownSeconds);
		// isEnforcementActive is fixed to true because the fail-safe and no-state cases have
		// already returned above. The result is at most one session id, or null for none.
		var sessionId = SessionLogoffDecisionEngine.SelectSessionToLogoff(
			isEnforcementActive: true,
			state.WindowsUserName,
			sessions,
			utcNow,
			TimeSpan.FromSeconds(logonGraceSeconds),
			state.SessionId,
			state.ActivatedAtUtc,
			countdownWindow,
			_sessionFirstSeenUtc,
			EnforcementStateResolver.GetTamperLogonCutoffUtc(state));

		if (sessionId is null)
		{
			return;
		}

		if (WindowsSessionEnumerator.TryLogoffSession(sessionId.Value, out var win32Error))
		{
			_logger.LogInformation("Re-issued enforced logoff for session {SessionId}.", sessionId.Value);
		}
		else
		{
			_logger.LogWarning("Failed to log off session {SessionId}. Win32={Error}", sessionId.Value, win32Error);
		}
	}

	/// <summary>
	/// Returns true only if a AlriTra process is live in any session of that user. A null or
	/// blank name gives false.
	/// </summary>
	private static bool IsChildAppRunningForUser(string? userName)
	{
		if (string.IsNullOrWhiteSpace(userName))
		{
			return false;
		}

		var alriTraProcessName = ConfigurationManager.FullTrustProcesses.AlriTra;
		foreach (var session in WindowsSessionEnumerator.GetSessions())
		{
			if (!string.Equals(session.UserName, userName, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			var liveProcesses = SessionProcessQuery.GetLiveProcessNamesInSession(session.SessionId);
			if (liveProcesses.Any(p => string.Equals(p, alriTraProcessName, StringComparison.OrdinalIgnoreCase)))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A session id that vanishes from one enumeration and reappears later gets a fresh first-seen
	/// time.
	/// </summary>
	private void UpdateSessionFirstSeen(IReadOnlyList<SessionSnapshot> sessions, DateTime utcNow)
	{
		var activeSessionIds = new HashSet<int>();

		foreach (var session in sessions)
		{
			activeSessionIds.Add(session.SessionId);
			if (!_sessionFirstSeenUtc.ContainsKey(session.SessionId))
			{
				_sessionFirstSeenUtc[session.SessionId] = utcNow;
			}
		}

		// Stale ids are copied into a list first, because the dictionary cannot be changed while
		// its keys are being enumerated.
		var staleSessionIds = _sessionFirstSeenUtc.Keys.Where(id => !activeSessionIds.Contains(id)).ToList();
		foreach (var staleSessionId in staleSessionIds)
		{
			_sessionFirstSeenUtc.Remove(staleSessionId);
		}
	}

	private void ConfigureServiceRecovery()
	{
		try
		{
			// With sc.exe failure, the failure count resets after 86400 seconds, and each of the
			// first three failures restarts the service after 5000 ms.
			var startInfo = new System.Diagnostics.ProcessStartInfo
			{
				FileName = "sc.exe",
				Arguments = $"failure \"{ServiceName}\" reset= 86400 actions= restart/5000/restart/5000/restart/5000",
				CreateNoWindow = true,
				UseShellExecute = false
			};
			// Waits up to five seconds for sc.exe, and its exit code is not read.
			System.Diagnostics.Process.Start(startInfo)?.WaitForExit(5000);
		}
		catch (Exception ex)
		{
			_logger.LogDebug(ex, "Could not configure SCM failure actions (expected during development).");
		}
	}
}
