using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class ChoresAndOverviewTests(BackendFixture backend)
{
    [Fact]
    public async Task CreateCompleteApproveAndRejectAChore()
    {
        using var provider = await backend.SignInAsync("chores@example.com");
        var chores = provider.GetRequiredService<IChoreRewardsService>();
        var familyId = Guid.NewGuid().ToString();
        await backend.StorePaidPlanAsync(provider, familyId);

        var chore = await chores.CreateChoreAsync("kid-chores", new() { FamilyId = familyId, Title = "Dishes", RewardMinutes = 20, LimitType = "GameTime" });
        await chores.MarkDoneAsync("kid-chores", chore.Id, familyId);
        await chores.ApproveAsync("kid-chores", chore.Id, familyId, new() { Feedback = "Great" });
        await chores.RejectAsync("kid-chores", chore.Id, familyId, new() { Reason = "Not dry" });

        Assert.Equal("Dishes", chore.Title);
        var root = $"v2/ChoreRewards/kid-chores/{chore.Id}";
        var family = $"?familyId={familyId}";
        Assert.NotNull(await backend.StoredAsync(provider, root + "/complete" + family));
        Assert.Contains("\"feedback\":\"Great\"", await backend.StoredAsync(provider, root + "/approve" + family));
        Assert.Contains("\"reason\":\"Not dry\"", await backend.StoredAsync(provider, root + "/reject" + family));
    }

    [Fact]
    public async Task OverviewSnapshotIsKeptUntilAMutationInvalidatesIt()
    {
        using var provider = await backend.SignInAsync("overview@example.com");
        var overview = provider.GetRequiredService<IOverviewSnapshotCoordinator>();
        var key = OverviewSnapshotKey.Create("parent", "f", "Parent");
        await backend.StoreAsync(provider, "v2/overview", """{"role":"Parent","activeFamily":{"name":"Smith"}}""");
        await backend.StorePaidPlanAsync(provider, "f");

        Assert.Equal("Smith", (await overview.GetOverviewAsync(key)).ActiveFamily.Name);
        await backend.StoreAsync(provider, "v2/overview", """{"activeFamily":{"name":"Jones"}}""");
        Assert.Equal("Smith", (await overview.GetOverviewAsync(key)).ActiveFamily.Name);

        await provider.GetRequiredService<IRequestMoreTimeService>().CreateAsync("kid", new() { FamilyId = "f", LimitType = "GameTime", RequestedMinutes = 5 });
        Assert.Equal("Jones", (await overview.GetOverviewAsync(key)).ActiveFamily.Name);
    }
}
