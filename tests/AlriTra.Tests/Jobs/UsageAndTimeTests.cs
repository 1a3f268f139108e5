using System.Text.Json.Nodes;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Contracts.Session;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class UsageAndTimeTests(BackendFixture backend)
{
    [Fact]
    public async Task FinishedSessionsUploadAsOneBatchAndLeaveThePendingStore()
    {
        using var provider = await backend.SignInAsync("kid@example.com");
        // Sessions upload under this id, which also names the batch route read back below.
        provider.GetRequiredService<IUserInfoStorageService>().SaveOId("kid-sessions");
        await provider.GetRequiredService<ICommonDataService>().InitAsync();
        var sync = provider.GetRequiredService<ISessionSyncService>();
        var start = DateTime.UtcNow.AddHours(-1);
        // False goes to screenTimeUsages and true to gameTimeUsages. The two lengths differ (20
        // and 10 min), so each end time identifies its session.
        sync.AddSession(Session.Create(false, TimeSpan.FromMinutes(20), start, start.AddMinutes(20)));
        sync.AddSession(Session.Create(true, TimeSpan.FromMinutes(10), start, start.AddMinutes(10)));

        await sync.SyncSessions();

        // Uploaded sessions leave the pending store.
        Assert.Equal(0, provider.GetRequiredService<IPendingSessionStore>().Count);
        var batch = JsonNode.Parse((await backend.StoredAsync(provider, "v2/usage/batch/kid-sessions"))!)!;
        // End times are compared as round-trip ("o") strings.
        Assert.Equal(start.AddMinutes(20).ToString("o"), (string?)batch["screenTimeUsages"]![0]!["endTime"]);
        Assert.Equal(start.AddMinutes(10).ToString("o"), (string?)batch["gameTimeUsages"]![0]!["endTime"]);
    }

    [Fact]
    public async Task AddPauseAndResumeTheTimeBank()
    {
        using var provider = await backend.SignInAsync("bank@example.com");
        var bank = provider.GetRequiredService<ITimeBankService>();
        var familyId = Guid.NewGuid().ToString();
        // The time bank is a paid feature, so the family is given a paid plan first.
        await backend.StorePaidPlanAsync(provider, familyId);

        await bank.AddMinutesAsync("kid-bank", familyId, "ScreenTime", 30, "chores");
        // The pause date is sent as a plain date, 2030-01-31, with no time part.
        await bank.PauseAsync("kid-bank", familyId, new DateOnly(2030, 1, 31));
        await bank.ResumeAsync("kid-bank", familyId);

        // familyId travels in the query string. For resume, only its presence in the body is
        // checked.
        Assert.Contains("\"minutes\":30", await backend.StoredAsync(provider, $"v2/usage/time-bank/kid-bank/add?familyId={familyId}"));
        Assert.Contains("\"pausedThroughDate\":\"2030-01-31\"", await backend.StoredAsync(provider, $"v2/usage/time-bank/kid-bank/pause?familyId={familyId}"));
        Assert.Contains(familyId, await backend.StoredAsync(provider, $"v2/usage/time-bank/kid-bank/resume?familyId={familyId}"));
    }

    [Fact]
    public async Task ChildAsksForMoreTimeAndTheParentApprovesOrDenies()
    {
        using var provider = await backend.SignInAsync("more@example.com");
        var requests = provider.GetRequiredService<IRequestMoreTimeService>();
        // Requests need a paid plan for family "f".
        await backend.StorePaidPlanAsync(provider, "f");

        await requests.CreateAsync("kid-more", new() { FamilyId = "f", LimitType = "GameTime", RequestedMinutes = 15, Reason = "homework" });
        await requests.CreateAsync("kid-more", new() { FamilyId = "f", LimitType = "ScreenTime", RequestedMinutes = 30, Reason = "film" });
        var asked = await requests.GetRequestsAsync("kid-more", "f", "Pending");
        // Approves 10 of the 15 minutes asked for. The result reports the approved amount, not the
        // requested one.
        var approved = await requests.ApproveAsync("kid-more", asked[0].RequestId, new() { ApprovedMinutes = 10 });
        await requests.DenyAsync("kid-more", asked[1].RequestId, new() { Reason = "bedtime" });

        // Requests come back in creation order.
        Assert.Equal([15, 30], asked.Select(request => request.RequestedMinutes));
        Assert.NotEqual(asked[0].RequestId, asked[1].RequestId);
        Assert.Equal(("Approved", 10), (approved!.Status, approved.ApprovedMinutes));
        Assert.Equal(["Approved", "Denied"], (await requests.GetRequestsAsync("kid-more", "f")).Select(request => request.Status));
        // Once decided, neither request matches the Pending filter.
        Assert.Empty(await requests.GetRequestsAsync("kid-more", "f", "Pending"));
    }

    [Fact]
    public async Task ApprovedGameExtensionIsAddedOnceThoughTheLimitsAreCached()
    {
        using var provider = await backend.SignInAsync("ext@example.com");
        var familyId = Guid.NewGuid().ToString();
        // The current user and the family are seeded so the limits provider can find the child's
        // id and family.
        await backend.StoreAsync(provider, "User/me", """{"id":"kid-ext","userName":"Kid"}""");
        await backend.StoreAsync(provider, "v2/family", $$"""{"id":"{{familyId}}","members":[{"id":"{{Guid.NewGuid()}}","userId":"kid-ext","role":"Child"}]}""");
        await provider.GetRequiredService<ICurrentUserService>().SetCurrentUser();
        // A 60 min game limit on every weekday lets the test pass whatever day it runs.
        var everyDay = Enum.GetNames<DayOfWeek>().Select(day => new UsageLimitByDayDTO { Day = day, Game = new() { TimeLimitMinutes = 60 } });
        await provider.GetRequiredService<ISettingsServiceV2>().UpdateUsageLimitsAsync("kid-ext", familyId, new() { UsageLimitByDay = [.. everyDay] });
        await backend.StoreAsync(provider, "v2/usage/statistics/daily/kid-ext", """{"approvedExtensionGameTimeMinutes":15}""");
        var limits = provider.GetRequiredService<IUsageLimitsProvider>();

        // 60 plus the approved 15 gives 75. The second call reads cached limits and must not add
        // the 15 again to give 90.
        Assert.Equal(TimeSpan.FromMinutes(75), (await limits.GetTodaysGameLimitAsync())!.TimeLimit);
        Assert.Equal(TimeSpan.FromMinutes(75), (await limits.GetTodaysGameLimitAsync())!.TimeLimit);
    }
}
