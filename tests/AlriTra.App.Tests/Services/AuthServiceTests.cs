using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using AlriTra.Contracts.Services;
using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.Services;

/// <summary>
/// AuthService built from the core services as the app joins them, signing in through B2C on the
/// backend stand-in. After sign-in, Login goes on to the activation service through App.GetService,
/// which needs the running WinUI App and throws here; what Login does before that is checked.
/// </summary>
[Collection("Backend")]
public class AuthServiceTests(BackendFixture backend)
{
    private static (ServiceProvider Provider, AuthService Auth) Build()
    {
        var provider = CoreHost.AddAppSuppliedServices(new ServiceCollection().AddCoreServices().AddApplicationInsights())
            .AddSingleton<IFileSystem>(new MockFileSystem())
            .AddSingleton<IClientPresenceApiClient, ClientPresenceApiClient>()
            .BuildServiceProvider();
        return (provider, ActivatorUtilities.CreateInstance<AuthService>(provider.CreateScope().ServiceProvider));
    }

    [Fact]
    public async Task LoginStoresTheTokensAndUserThenLogoutClearsThem()
    {
        var (provider, auth) = Build();
        using var _ = provider;
        var tokens = provider.GetRequiredService<ITokenStorageService>();
        var user = provider.GetRequiredService<IUserInfoStorageService>();
        var changes = 0;
        auth.AuthStatusChanged += () => changes++;

        // Throws once it reaches App.GetService (no WinUI App here), after signing in.
        await Record.ExceptionAsync(() => auth.Login("signin@example.com", "Passw0rd!"));

        Assert.True(auth.GetIsUserAuthenticated());
        Assert.True(auth.IsAuthenticated());
        Assert.Equal("signin@example.com", provider.GetRequiredService<ITokenService>().GetJwtUserInformation(tokens.RetrieveAccessToken()).Email);
        Assert.NotNull(tokens.RetrieveRefreshToken());
        Assert.Equal(("signin@example.com", false), (user.GetUserName(), string.IsNullOrEmpty(user.GetOId())));
        Assert.Equal(1, changes);

        await auth.Logout(new LogoutReason(LogoutTrigger.UserRequested));

        Assert.False(auth.GetIsUserAuthenticated());
        Assert.False(auth.IsAuthenticated());
        Assert.Null(tokens.RetrieveTokens());
        Assert.Null(user.GetOId());
        Assert.Equal(2, changes);
    }

    /// <summary>Registering creates the account, which then signs in with its own password only, and once.</summary>
    [Fact]
    public async Task ARegisteredAccountSignsInWithItsOwnPasswordOnly()
    {
        var (provider, auth) = Build();
        using var _ = provider;
        var email = $"new-{Guid.NewGuid():N}@example.com";

        await auth.Register(email, "Passw0rd!");
        await Assert.ThrowsAsync<UserRegistrationException>(() => auth.Login(email, "Wrong0rd!"));
        Assert.False(auth.GetIsUserAuthenticated());
        await Record.ExceptionAsync(() => auth.Login(email, "Passw0rd!"));
        Assert.True(auth.GetIsUserAuthenticated());
        Assert.Equal("Email Already Taken.", (await Assert.ThrowsAsync<UserRegistrationException>(() => auth.Register(email, "Passw0rd!"))).Message);
    }

    /// <summary>A refused sign-in reaches the login page with the service's own text, which it reads for an unconfirmed account.</summary>
    [Fact]
    public async Task RejectedLoginThrowsAndSignsNobodyIn()
    {
        var (provider, auth) = Build();
        using var _ = provider;

        var refused = await Assert.ThrowsAsync<UserRegistrationException>(() => auth.Login("signin@example.com", ""));
        Assert.StartsWith("The Username or Password is Incorrect.", refused.Message);

        Assert.False(auth.GetIsUserAuthenticated());
        Assert.Null(provider.GetRequiredService<ITokenStorageService>().RetrieveTokens());
    }
}
