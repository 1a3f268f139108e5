using System.Diagnostics;
using System.Text.Json;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Services;
using AlriTra.Core.Services.Enforcement;
using AlriTra.Core.Services.Time;
using AlriTra.Core.Services.Watchdog;
using AlriTra.Service.Services;
using Configurations;
using Xunit;

namespace AlriTra.Tests.Service;

// Each test replays what WatchdogWorker does on a tick, with the same calls and arguments, over the
// real stores on a temporary ProgramData\AlriTra stand-in (shared) and its service-state folder.
public sealed class WatchdogTickTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, so tests share no files. Dispose deletes it.
    /// </summary>
    private readonly string _shared = Path.Combine(Path.GetTempPath(), "alritra-t2-" + Guid.NewGuid());

    private string ServiceState => Path.Combine(_shared, SharedStateDirectoryAcl.ServiceStateSubdirectory);

    public void Dispose()
    {
        if (Directory.Exists(_shared)) Directory.Delete(_shared, recursive: true);
    }

    [Fact]
    public void ChildSuspendRequestSuspendsTheWatchdogUntilTheServiceMarkerExpires()
    {
        var requests = new WatchdogSuspendStore(_shared);
        var marker = new WatchdogSuspendMirrorStore(ServiceState);
        requests.WriteSuspendRequest(WatchdogSuspendStore.DefaultSuspendDuration);
        var now = DateTime.UtcNow;

        // The request is promoted once into the service marker, which then suspends the watchdog.
        Assert.True(WatchdogSuspendPromoter.TryPromote(requests, marker, now, out _));
        marker.ClearExpired(now);
        Assert.True(marker.IsSuspended(now.AddMinutes(9)));
        // A second promotion at the same time fails, so one request suspends only once.
        Assert.False(WatchdogSuspendPromoter.TryPromote(requests, marker, now, out _));

        // At 10 min the marker expires and is cleared, so even the earlier time no longer reads as
        // suspended.
        marker.ClearExpired(now.AddMinutes(10));
        Assert.False(marker.IsSuspended(now));
    }

    [Theory]
    [InlineData(-10)] // stamped further ahead of the service clock than the allowed skew: forged
    [InlineData(61)] // older than the 60 s validity window
    public void ForgedOrExpiredSuspendRequestIsDroppedWithoutSuspending(int serviceClockOffsetSeconds)
    {
        var requests = new WatchdogSuspendStore(_shared);
        var marker = new WatchdogSuspendMirrorStore(ServiceState);
        requests.WriteSuspendRequest(WatchdogSuspendStore.DefaultSuspendDuration);
        // Moves the service clock relative to when the request was stamped.
        var now = DateTime.UtcNow.AddSeconds(serviceClockOffsetSeconds);

        Assert.False(WatchdogSuspendPromoter.TryPromote(requests, marker, now, out _));
        Assert.False(marker.IsSuspended(now));
        // A rejected request file is deleted, so it is not examined again on the next tick.
        Assert.False(File.Exists(Path.Combine(_shared, WatchdogSuspendStore.RequestFileName)));
    }

    [Fact]
    public void HandWrittenSuspendRequestIsCappedAtTenMinutes()
    {
        var now = DateTime.UtcNow;
        Directory.CreateDirectory(_shared);
        File.WriteAllText(
            Path.Combine(_shared, WatchdogSuspendStore.RequestFileName),
            JsonSerializer.Serialize(new WatchdogSuspendRequest { RequestedAtUtc = now, DurationSeconds = 86400 }));

        Assert.True(WatchdogSuspendPromoter.TryPromote(new WatchdogSuspendStore(_shared), new WatchdogSuspendMirrorStore(ServiceState), now, out var marker));
        // The suspension is capped at 10 minutes from the request time.
        Assert.Equal(now.AddMinutes(10), marker!.SuspendedUntilUtc);
    }

    [Fact]
    public void HeartbeatIsReadBackAsTheAppsTrustedTimeFloor()
    {
        // The service wrote this before the child turned the clock back an hour.
        var heartbeat = DateTime.UtcNow.AddHours(1);
        new TrustedTimeHeartbeatStore(_shared).WriteHeartbeat(heartbeat);
        // A second instance reads the file back without hardening the ACL.
        var reader = new TrustedTimeHeartbeatStore(_shared, hardenAcl: false);

        Assert.Equal(heartbeat, reader.ReadHeartbeatUtc());
        using (var clock = new TrustedTimeProvider(stateDirectory: _shared))
        {
            // Trusted time never falls below the heartbeat, even when the system clock is behind
            // it.
            Assert.True(clock.UtcNow >= heartbeat);
        }

        // Malformed JSON reads as no heartbeat, not as an exception.
        File.WriteAllText(Path.Combine(_shared, TrustedTimeHeartbeatStore.HeartbeatFileName), "{");
        Assert.Null(reader.ReadHeartbeatUtc());
    }

    [Fact]
    public void ActiveEnforcementLogsOffThePreferredSessionOfTheChild()
    {
        var now = DateTime.UtcNow;
        // Activated 120 s ago, past the 60 s countdown, with every session logged on an hour
        // earlier.
        new EnforcementStateStore(_shared).Activate(State(EnforcementReason.ScreenTime, now, activatedSecondsAgo: 120, sessionId: 3));

        var resolution = EnforcementStateResolver.Resolve(new EnforcementStateMirrorStore(_shared, ServiceState), now, isChildAppRunningForTargetUser: false);

        var sessions = new[] { Session(2, "kid", now.AddHours(-1)), Session(3, "KID", now.AddHours(-1)), Session(4, "parent", now.AddHours(-1)) };
        // Session 3 wins. It matches the recorded session id, and "KID" matches the user
        // case-insensitively, so session 2 of the same user is passed over.
        Assert.Equal(3, SelectLikeTheWorker(resolution.State!, sessions, now, new Dictionary<int, DateTime>()));
    }

    [Fact]
    public void EnforcementFromAnEarlierDayIsDeactivatedAndStaysOff()
    {
        var now = DateTime.UtcNow;
        var app = new EnforcementStateStore(_shared);
        var mirror = new EnforcementStateMirrorStore(_shared, ServiceState);
        var state = State(EnforcementReason.ScreenTime, now, activatedSecondsAgo: 86400, sessionId: 3);
        // Activated on yesterday's local date.
        state.ActivatedOnLocalDate = DateOnly.FromDateTime(now).AddDays(-1);
        app.Activate(state);

        // State from an earlier day resolves through FailSafe, which prompts the worker to
        // deactivate it.
        Assert.Equal(EnforcementResolutionSource.FailSafe, EnforcementStateResolver.Resolve(mirror, now, false).Source);
        app.Deactivate(); // what the worker does through IEnforcementStateStore

        // After deactivation nothing resolves, so enforcement stays off.
        Assert.Null(EnforcementStateResolver.Resolve(mirror, now, false).State);
        Assert.False(app.IsActive);
    }

    [Theory]
    [InlineData(EnforcementReason.ScreenTime, 30, null, 3600, null, null)] // 60 s countdown still running
    [InlineData(EnforcementReason.ScreenTime, 600, null, 30, null, null)] // logged on within the 90 s grace
    [InlineData(EnforcementReason.ScreenTime, 600, null, null, 120, 5)] // no WTS logon time: first seen by the worker
    [InlineData(EnforcementReason.ScreenTime, 600, 180, 120, null, 5)] // logon after activation only matters for tamper
    [InlineData(EnforcementReason.Tamper, 600, 180, 240, null, 5)] // tamper: logon before the later (system) activation
    [InlineData(EnforcementReason.Tamper, 600, 180, 120, null, null)] // tamper: a later logon is spared
    public void LogoffDecisionFollowsCountdownGraceAndTamperCutoff(
        EnforcementReason reason, int activatedSecondsAgo, int? systemActivatedSecondsAgo, int? logonSecondsAgo, int? firstSeenSecondsAgo, int? expected)
    {
        var now = DateTime.UtcNow;
        // Session id -1 names no preferred session, so the choice rests only on the timings.
        var state = State(reason, now, activatedSecondsAgo, sessionId: -1);
        state.ActivatedAtSystemUtc = systemActivatedSecondsAgo is { } system ? now.AddSeconds(-system) : null;
        var firstSeen = new Dictionary<int, DateTime>();
        // The worker's first-seen time for session 5, used when that session has no logon time.
        if (firstSeenSecondsAgo is { } seen) firstSeen[5] = now.AddSeconds(-seen);

        // Session 4 belongs to another user and is never chosen.
        var sessions = new[] { Session(4, "parent", now.AddHours(-1)), Session(5, "kid", logonSecondsAgo is { } logon ? now.AddSeconds(-logon) : null) };
        Assert.Equal(expected, SelectLikeTheWorker(state, sessions, now, firstSeen));
    }

    [Fact]
    public void OnlyProtectedProcessesMissingFromTheSessionAreLaunched()
    {
        var self = Process.GetCurrentProcess();
        var running = SessionProcessQuery.GetProcessNamesInSession(self.SessionId);
        var required = new[] { self.ProcessName.ToUpperInvariant(), ConfigurationManager.FullTrustProcesses.Tray };

        // The current process, named in upper case, still counts as running, so only the tray is
        // launched.
        Assert.Equal(new[] { ConfigurationManager.FullTrustProcesses.Tray }, WatchdogDecisionEngine.GetProcessesToLaunch(required, running));
    }

    // The arguments WatchdogWorker.EnforceSessionLogoffIfNeeded passes, with its default grace and
    // countdown (the shipped appsettings use the same 90 s and 60 s).
    private static int? SelectLikeTheWorker(EnforcementState state, SessionSnapshot[] sessions, DateTime now, Dictionary<int, DateTime> firstSeen) =>
        SessionLogoffDecisionEngine.SelectSessionToLogoff(
            isEnforcementActive: true,
            state.WindowsUserName,
            sessions,
            now,
            TimeSpan.FromSeconds(90),
            state.SessionId,
            state.ActivatedAtUtc,
            TimeSpan.FromSeconds(60),
            firstSeen,
            EnforcementStateResolver.GetTamperLogonCutoffUtc(state));

    /// <summary>
    /// A state for "kid", activated today with a zero UTC offset.
    /// </summary>
    private static EnforcementState State(EnforcementReason reason, DateTime now, int activatedSecondsAgo, int sessionId) => new()
    {
        WindowsUserName = "kid",
        SessionId = sessionId,
        ActivatedAtUtc = now.AddSeconds(-activatedSecondsAgo),
        Reason = reason,
        ActivatedOnLocalDate = DateOnly.FromDateTime(now),
        UtcOffsetMinutesAtActivation = 0,
    };

    /// <summary>
    /// Every snapshot session is active.
    /// </summary>
    private static SessionSnapshot Session(int id, string user, DateTime? logonUtc) => new(id, user, IsActive: true, logonUtc);
}
