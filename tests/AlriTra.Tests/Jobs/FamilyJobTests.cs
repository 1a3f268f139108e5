using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Family;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class FamilyJobTests(BackendFixture backend)
{
    [Fact]
    public async Task CreateRenameInviteChangeRoleRemoveAndLeave()
    {
        using var provider = await backend.SignInAsync("admin@example.com");
        var family = provider.GetRequiredService<IFamilyServiceV2>();

        await family.CreateFamilyAsync(new CreateFamilyDTO { FirstName = "Ann", FamilyName = "Smith", TimeZone = "UTC" });
        var created = await family.GetFamilyAsync();
        Assert.Equal("Smith", created!.FamilyName);

        // The update and the later calls address the family by the id read back from
        // GetFamilyAsync.
        await family.UpdateFamilyAsync(new UpdateFamilyDTO { FamilyId = created.Id, Lastname = "Smith-Jones" });
        await family.InviteFamilyAsync(new InviteFamilyDTO { FamilyId = created.Id, Email = "kid@example.com", Name = "Kid", Role = "Child" });
        await family.UpdateMemberRoleAsync(created.Id, "kid", new UpdateMemberRoleDTO { NewRole = "Parent" });
        await family.LeaveFamilyAsync(created.Id);

        // Each assertion reads back what the backend holds for one route, checking the camel-cased
        // JSON that the matching call sent.
        Assert.Contains("\"lastname\":\"Smith-Jones\"", await backend.StoredAsync(provider, "v2/family"));
        Assert.Contains("\"email\":\"kid@example.com\"", await backend.StoredAsync(provider, "v2/family/invite"));
        Assert.Contains("\"newRole\":\"Parent\"", await backend.StoredAsync(provider, $"v2/family/{created.Id}/member/kid/role"));
        // Removal comes after leaving and asserts nothing more than that the call completes
        // without throwing.
        await family.RemoveMemberAsync(created.Id, "kid");
    }
}
