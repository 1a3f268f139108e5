using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class ChoresAndOverviewTests(BackendFixture backend)
{
    /// <summary>A turned-in chore is rejected, an edit and a removal reach the child's list.</summary>
    [Fact]
    public async Task CreateEditRejectAndRemoveChores()
    {
        using var provider = await backend.SignInAsync("chores@example.com");
        var chores = provider.GetRequiredService<IChoreRewardsService>();
        var familyId = Guid.NewGuid().ToString();
        // The chores are created for a family with an active subscription.
        await backend.StorePaidPlanAsync(provider, familyId);

        var dishes = await chores.CreateChoreAsync("kid-chores", new() { FamilyId = familyId, Title = "Dishes", RewardMinutes = 20, LimitType = "GameTime" });
        var bins = await chores.CreateChoreAsync("kid-chores", new() { FamilyId = familyId, Title = "Bins", RewardMinutes = 10, LimitType = "GameTime" });
        await chores.UpdateChoreAsync("kid-chores", bins.Id, new() { FamilyId = familyId, Title = "Bins out", RewardMinutes = 10, LimitType = "GameTime" });
        // The chore is turned in first, because the rejection applies to a turned-in chore.
        await chores.MarkDoneAsync("kid-chores", bins.Id, familyId);
        var rejected = await chores.RejectAsync("kid-chores", bins.Id, familyId, new() { Reason = "Not out" });
        // After this, only the rejected chore remains on the child's list.
        await chores.DeleteChoreAsync("kid-chores", dishes.Id, familyId);

        Assert.Equal(("Available", "kid-chores"), (dishes.Status, dishes.ChildUserId));
        Assert.Equal(("Rejected", "Bins out"), (rejected.Status, rejected.Title));
        Assert.NotNull(rejected.RejectedAt);
        Assert.Equal([bins.Id], (await chores.GetChoresAsync("kid-chores", familyId)).Select(chore => chore.Id));
        // A rejected chore no longer counts as pending approval.
        Assert.Empty(await chores.GetChoresAsync("kid-chores", familyId, "PendingApproval"));

        // A status the server sends as its numeric code keeps the list loading.
        await backend.StoreAsync(provider, $"v2/ChoreRewards/kid-codes?familyId={familyId}", """[{"id":"c1","title":"Bins","status":1}]""");
        // The numeric status arrives as the string "1" instead of failing the read.
        Assert.Equal("1", Assert.Single(await chores.GetChoresAsync("kid-codes", familyId)).Status);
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
        // A change on the backend alone leaves the cached snapshot in place.
        await backend.StoreAsync(provider, "v2/overview", """{"activeFamily":{"name":"Jones"}}""");
        Assert.Equal("Smith", (await overview.GetOverviewAsync(key)).ActiveFamily.Name);

        // Creating a more-time request is a mutation that invalidates the snapshot, so the next
        // read fetches "Jones".
        await provider.GetRequiredService<IRequestMoreTimeService>().CreateAsync("kid", new() { FamilyId = "f", LimitType = "GameTime", RequestedMinutes = 5 });
        Assert.Equal("Jones", (await overview.GetOverviewAsync(key)).ActiveFamily.Name);
    }
}
