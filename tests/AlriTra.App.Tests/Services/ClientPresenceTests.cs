using System.Reflection;
using System.Text.Json.Nodes;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.Services;

/// <summary>
/// What the presence client sends for the heartbeat service and the two reporters reaches the
/// backend stand-in with this device's id. The hosted services' loops tick on fixed timers (one,
/// half and five minutes), so their fields are given here as they put them in.
/// </summary>
[Collection("Backend")]
public class ClientPresenceTests(BackendFixture backend)
{
    private const string Root = "v2/client-presence/";

    private async Task<(ServiceProvider Provider, ClientPresenceApiClient Presence, string DeviceId)> SignInAsync(string email)
    {
        var provider = await backend.SignInAsync(email);
        // Before the presence client is built: the connectivity monitor takes the interval then.
        provider.GetRequiredService<ResilienceOptions>().ConnectivityPollInterval = TimeSpan.FromMilliseconds(20);
        var device = provider.GetRequiredService<ICommonDataService>();
        await device.InitAsync();
        return (provider, ActivatorUtilities.CreateInstance<ClientPresenceApiClient>(provider), device.CommonData.DeviceId);
    }

    private async Task<JsonNode?> StoredAsync(ServiceProvider provider, string path)
        => await backend.StoredAsync(provider, Root + path) is { } json ? JsonNode.Parse(json) : null;

    [Fact]
    public async Task HeartbeatActivityAndAppUsageReachTheServerWithTheDeviceId()
    {
        var (provider, presence, deviceId) = await SignInAsync("presence@example.com");
        using var _ = provider;
        var breakEnd = new DateTime(2031, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        // Suppressed (as sign-out leaves it) no heartbeat goes out; resumed, it does.
        presence.SuppressHeartbeats();
        await presence.SendHeartbeatAsync(default);
        Assert.NotEqual(deviceId, (string?)(await StoredAsync(provider, "heartbeat"))?["deviceId"]);
        presence.ResumeHeartbeats();
        await presence.SendHeartbeatAsync(default);
        Assert.Equal(deviceId, (string?)(await StoredAsync(provider, "heartbeat"))!["deviceId"]);

        await presence.SendActivityAsync(ClientActivityState.Active, "Minecraft", true, new("Homework", breakEnd, GamesOnly: true), default);
        var activity = (await StoredAsync(provider, "activity"))!;
        Assert.Equal((deviceId, "Active", "Minecraft", true, true, "Homework", breakEnd, true),
            ((string?)activity["deviceId"], (string?)activity["state"], (string?)activity["appName"], (bool)activity["isGame"]!,
             (bool)activity["isOnBreak"]!, (string?)activity["breakTitle"], (DateTime)activity["breakEndsAtUtc"]!, (bool)activity["breakGamesOnly"]!));

        // The report sent when the app stops: offline, no app, no break.
        await presence.SendActivityAsync(ClientActivityState.Offline, null, false, null, default);
        activity = (await StoredAsync(provider, "activity"))!;
        Assert.Equal(("Offline", null, false, null), ((string?)activity["state"], (string?)activity["appName"], (bool)activity["isOnBreak"]!, (string?)activity["breakTitle"]));

        Assert.True(await presence.ReportAppUsageAsync("2031-01-01", [new("Minecraft", true, 600, "mc-1")], default));
        var usage = (await StoredAsync(provider, "app-usage"))!;
        var app = usage["apps"]![0]!;
        Assert.Equal((deviceId, "2031-01-01", "Minecraft", true, 600, "mc-1"),
            ((string?)usage["deviceId"], (string?)usage["date"], (string?)app["appName"], (bool)app["isGame"]!, (int)app["totalSeconds"]!, (string?)app["catalogGameId"]));
    }

    /// <summary>
    /// A day's app usage that could not be uploaded (offline) is kept and sent once the date has
    /// moved on, even when the new day has nothing to report yet. The reporter's tick runs every
    /// five minutes, so one tick (its ReportAsync) is run directly.
    /// </summary>
    [Fact]
    public async Task AppUsageOfADayThatFailedToUploadIsSentAgainTheNextDay()
    {
        var (provider, presence, deviceId) = await SignInAsync("usage-retry@example.com");
        using var _ = provider;
        var network = (CoreHost.Online)provider.GetRequiredService<INetworkInformationService>();
        var monitor = provider.GetRequiredService<IConnectivityMonitor>();
        monitor.Start();
        var tracker = new ActiveWindowFake { Today = new("2031-02-01", [new("Minecraft", true, 60)]) };
        var reporter = ActivatorUtilities.CreateInstance<AppUsageReporter>(provider, presence, tracker,
            ActivatorUtilities.CreateInstance<AuthService>(provider, presence));
        Task Tick() => (Task)typeof(AppUsageReporter).GetMethod("ReportAsync", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(reporter, [CancellationToken.None])!;

        network.Available = false;
        Assert.True(SpinWait.SpinUntil(() => !monitor.IsOnline, 5000));
        await Tick();
        Assert.NotEqual(deviceId, (string?)(await StoredAsync(provider, "app-usage"))?["deviceId"]);

        network.Available = true;
        Assert.True(SpinWait.SpinUntil(() => monitor.IsOnline, 5000));
        tracker.Today = new("2031-02-02", []);
        await Tick();
        var usage = (await StoredAsync(provider, "app-usage"))!;
        Assert.Equal((deviceId, "2031-02-01"), ((string?)usage["deviceId"], (string?)usage["date"]));
    }
}
