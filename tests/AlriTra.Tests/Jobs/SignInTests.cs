using AlriTra.Core.Contracts.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class SignInTests(BackendFixture backend)
{
    [Fact]
    public async Task SignInThroughB2CThenRotateTheTokenAtTheBackend()
    {
        using var provider = await backend.SignInAsync("parent@example.com");
        var tokens = provider.GetRequiredService<ITokenStorageService>();
        var tokenService = provider.GetRequiredService<ITokenService>();
        var first = tokens.RetrieveAccessToken();

        // The signed-in token must be valid before rotation is tested.
        Assert.True(tokenService.IsCurrentTokenValid());
        Assert.Equal("parent@example.com", tokenService.GetJwtUserInformation(first).Email);

        await tokenService.RotateAsync();

        // Rotation must issue a new token that still carries the same user's email.
        Assert.NotEqual(first, tokens.RetrieveAccessToken());
        Assert.Equal("parent@example.com", tokenService.GetJwtUserInformation(tokens.RetrieveAccessToken()).Email);
    }
}
