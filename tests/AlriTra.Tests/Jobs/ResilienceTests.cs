using System.Net;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models;
using AlriTra.Core.Services.DTO.V2.Settings;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class ResilienceTests(BackendFixture backend)
{
    /// <summary>
    /// One enabled Monday limit. The minute value is what later assertions look for in the stored
    /// or cached body.
    /// </summary>
    private static UsageLimitsDTO Limits(int minutes) => new() { UserId = "kid", IsEnabled = true, UsageLimitByDay = [new() { Day = "Monday", ScreenTime = new() { TimeLimitMinutes = minutes } }] };

    /// <summary>Signs in with the connectivity monitor polling the switchable network state quickly.</summary>
    private async Task<ServiceProvider> SignInWithMonitorAsync(string email, bool online)
    {
        var provider = await backend.SignInAsync(email);
        // A 20 ms poll lets the monitor see each SetOnline change well within the 5 s wait.
        provider.GetRequiredService<ResilienceOptions>().ConnectivityPollInterval = TimeSpan.FromMilliseconds(20);
        SetOnline(provider, online);
        provider.GetRequiredService<IConnectivityMonitor>().Start();
        return provider;
    }

    private static void SetOnline(ServiceProvider provider, bool online)
    {
        ((CoreHost.Online)provider.GetRequiredService<INetworkInformationService>()).Available = online;
        Assert.True(SpinWait.SpinUntil(() => provider.GetRequiredService<IConnectivityMonitor>().IsOnline == online, 5000));
    }

    [Fact]
    public async Task RejectedTokenIsRotatedAndTheCallRetriedOnce()
    {
        using var provider = await backend.SignInAsync("rotate@example.com");
        var tokens = provider.GetRequiredService<ITokenStorageService>();
        var settings = provider.GetRequiredService<ISettingsServiceV2>();
        var familyId = Guid.NewGuid().ToString();
        // Keeps the header and payload but replaces the signature, so the backend rejects the
        // token. Both storage and the client header are changed, so the next request sends it.
        string Forge()
        {
            var token = tokens.RetrieveAccessToken()!;
            var unsigned = token[..token.LastIndexOf('.')] + ".forged";
            tokens.StoreAccessToken(unsigned);
            provider.GetRequiredService<IHttpClientManager>().UpdateAuthenticationHeaders(unsigned);
            return unsigned;
        }

        var forged = Forge();
        await settings.UpdateUsageLimitsAsync("kid", familyId, Limits(45));

        // A different stored token shows that the 401 led to a rotation, and the stored body shows
        // that the retried PUT went through.
        Assert.NotEqual(forged, tokens.RetrieveAccessToken());
        Assert.Contains("\"timeLimitMinutes\":45", await backend.StoredAsync(provider, $"v2/settings/{familyId}/members/kid/usage-limits"));

        // Rejected again minutes after a rotation: no second rotation, the 401 reaches the caller.
        Forge();
        var rejected = await Assert.ThrowsAsync<RequestException>(() => settings.GetUsageLimitsAsync("kid", familyId));
        Assert.Equal(HttpStatusCode.Unauthorized, rejected.HttpStatusCode);
    }

    [Fact]
    public async Task MutationWhileOfflineIsQueuedAndReplayedWhenBackOnline()
    {
        using var provider = await SignInWithMonitorAsync("offline@example.com", online: false);
        var settings = provider.GetRequiredService<ISettingsServiceV2>();
        var status = provider.GetRequiredService<IOfflineStatusService>();
        var familyId = Guid.NewGuid().ToString();
        var path = $"v2/settings/{familyId}/members/kid/usage-limits";

        // An offline mutation throws OfflineRequestQueuedException to the caller but is still kept
        // for replay.
        await Assert.ThrowsAsync<OfflineRequestQueuedException>(() => settings.UpdateUsageLimitsAsync("kid", familyId, Limits(75)));

        var queued = Assert.Single(provider.GetRequiredService<IOfflineQueueStore>().GetAll());
        Assert.Equal(("PUT", path), (queued.HttpMethod, queued.UrlPath));
        Assert.Equal((true, 1), (status.IsOffline, status.PendingQueueCount));
        // Nothing reached the backend while offline.
        Assert.Null(await backend.StoredAsync(provider, path));

        var processor = provider.GetRequiredService<IQueueProcessor>();
        var drained = new TaskCompletionSource();
        // The handler is attached and the processor started before going online, so the drain
        // cannot happen before anyone is listening.
        processor.QueueDrained += () => drained.TrySetResult();
        processor.Start();
        SetOnline(provider, true);
        // Throws TimeoutException if the queue has not drained within 10 s.
        await drained.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal((false, 0), (status.IsOffline, status.PendingQueueCount));
        // Lowercased so that only the value is checked, whatever casing the replayed body uses.
        Assert.Contains("\"timelimitminutes\":75", (await backend.StoredAsync(provider, path))!.ToLowerInvariant());
    }

    [Fact]
    public async Task GetWhileOfflineIsServedFromTheCache()
    {
        using var provider = await SignInWithMonitorAsync("cached@example.com", online: true);
        var settings = provider.GetRequiredService<ISettingsServiceV2>();
        var familyId = Guid.NewGuid().ToString();
        await settings.UpdateUsageLimitsAsync("kid", familyId, Limits(60));
        // This GET fills the cache that the offline GET below is served from.
        await settings.GetUsageLimitsAsync("kid", familyId);

        SetOnline(provider, false);

        Assert.Equal(60, (await settings.GetUsageLimitsAsync("kid", familyId)).UsageLimitByDay[0].ScreenTime.TimeLimitMinutes);
        // A path that was never fetched has no cache entry, so offline it fails with 503.
        var uncached = await Assert.ThrowsAsync<RequestException>(() => settings.GetUsageLimitsAsync("other", familyId));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, uncached.HttpStatusCode);

        // A change to the same path written with a leading slash drops what was cached for it.
        var http = provider.GetRequiredService<IHttpClientService>();
        var path = $"/v2/settings/{familyId}/members/kid/usage-limits";
        SetOnline(provider, true);
        await http.GetAsync<UsageLimitsDTO>(path);
        await http.PutAsync(path, Limits(30));
        SetOnline(provider, false);
        // Unlike the settings service, GetAsync here returns the 503 response instead of throwing.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await http.GetAsync<UsageLimitsDTO>(path)).HttpResponseMessage.StatusCode);
    }

    /// <summary>Settings saved at once, as the schedule page saves each changed break field, all land and are kept whole.</summary>
    [Fact]
    public async Task SettingsSavedAtOnceAllLandWhole()
    {
        using var provider = await backend.SignInAsync("parallel@example.com");
        var settings = provider.GetRequiredService<ISettingsServiceV2>();
        var familyId = Guid.NewGuid().ToString();
        // 400 distinct interval values make the body of every request unique.
        var sent = Enumerable.Range(1, 400).Select(minutes => new UpdateBreakTimerSettingsDTO(IsEnabled: true, Title: "Stretch", IntervalMinutes: minutes)).ToList();

        await Task.WhenAll(sent.Select(one => settings.UpdateBreakTimerSettingsAsync(one, familyId)));

        // The result must equal one of the sent values in full. A mix of fields from different
        // requests would match none of them.
        Assert.Contains(await settings.GetBreakTimerSettingsAsync(familyId), sent);
    }
}
