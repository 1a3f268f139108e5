using System.Text.Json;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.Enforcement;
using AlriTra.Core.Services.Time;
using Xunit;

namespace AlriTra.Tests.Core;

// Without WMI (non-Windows) the boot time is unknown and a reboot is detected from the tick count.
public sealed class TrustedTimeProviderTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    private static void AssertNear(DateTime expected, DateTime actual) =>
        Assert.InRange(actual, expected.AddSeconds(-2), expected.AddSeconds(2));

    [Fact]
    public void ServiceHeartbeatIsAFloorUnderTrustedTime()
    {
        var heartbeat = DateTime.UtcNow.AddHours(1);
        new TrustedTimeHeartbeatStore(_dir).WriteHeartbeat(heartbeat);
        using var provider = new TrustedTimeProvider(null, _dir);
        TrustedClockTamperEventArgs? tamper = null;

        var trusted = provider.UtcNow;
        provider.ClockTamperDetected += (_, e) => tamper = e;
        provider.FlushPendingTamperEventIfSubscribed();

        Assert.Equal(heartbeat, trusted);
        Assert.Equal(heartbeat, tamper!.ExpectedUtc);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ClockSetBehindTheSavedAnchorDoesNotMoveTrustedTimeBack(bool rebootedSince)
    {
        // The wall clock is three hours behind the anchor: set back during uptime, or while the machine was off.
        var anchored = DateTime.UtcNow.AddHours(3);
        Directory.CreateDirectory(_dir);
        File.WriteAllText(
            Path.Combine(_dir, "trusted-clock-anchor.json"),
            JsonSerializer.Serialize(new { WallClockUtc = anchored, TickCount64 = rebootedSince ? long.MaxValue : Environment.TickCount64 }));

        using var provider = new TrustedTimeProvider(null, _dir);

        AssertNear(anchored, provider.UtcNow);
    }

    [Theory]
    [InlineData(10, 10)]
    [InlineData(30 * 60, 0)] // a server 30 hours ahead is implausible and ignored
    public void ServerOffsetIsAppliedAndSurvivesRestartUnlessImplausible(int serverAheadMinutes, int expectedAheadMinutes)
    {
        using var provider = new TrustedTimeProvider(null, _dir);
        provider.RecordServerTime(DateTime.UtcNow.AddMinutes(serverAheadMinutes));

        // Read back while the first instance is still alive, as after a crash: the offset must already be on disk.
        using var restarted = new TrustedTimeProvider(null, _dir);

        AssertNear(DateTime.UtcNow.AddMinutes(expectedAheadMinutes), restarted.UtcNow);
    }
}
