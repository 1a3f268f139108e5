using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

[Collection("Backend")]
public class ExitViewModelTests(BackendFixture backend)
{
    /// <summary>
    /// Leaving the app, and the checks of a named parent's password (logout, leaving a family),
    /// pass with the password that parent signs in with and with no other.
    /// </summary>
    [Fact]
    public async Task OnlyTheParentsOwnPasswordLetsTheAppClose()
    {
        using var core = await backend.SignInAsync("guard@example.com");
        var calls = new List<string>();
        var exit = ActivatorUtilities.CreateInstance<ExitViewModel>(core, WindowsParts.Recorded<IApplicationService>(calls), WindowsParts.Recorded<IFullTrustService>(calls));

        exit.Password = "Wrong0rd!";
        await exit.VerifyAndExitCommand.ExecuteAsync(null);
        Assert.Equal("Whoops... Incorrect Password!", exit.Text);
        // A wrong password makes no call to either the application or the full-trust service.
        Assert.Empty(calls);
        exit.Password = "Passw0rd!";
        await exit.VerifyAndExitCommand.ExecuteAsync(null);
        // Calls are recorded as "Name: arguments"; this exit takes none.
        Assert.Equal(["ExitApplicationAuthorized: "], calls);

        // The parent's id is read from the stored access token, and the password checks below are
        // keyed by it.
        var parentId = core.GetRequiredService<ITokenService>().GetJwtUserInformation(core.GetRequiredService<ITokenStorageService>().RetrieveAccessToken()).Odi;
        var users = core.GetRequiredService<IUserServiceV2>();
        // These checks go through the user service directly, without the exit page.
        Assert.True((await users.VerifyParentPasswordAsync(new(parentId, "Passw0rd!"))).IsPasswordVerified);
        Assert.False((await users.VerifyParentPasswordAsync(new(parentId, "Wrong0rd!"))).IsPasswordVerified);
    }
}
