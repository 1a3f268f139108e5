using System.Net;
using ApplicationInsights;
using B2C;
using B2C.Contracts.DTOs;
using B2C.Contracts.Services;
using B2C.Exceptions;
using B2C.Helpers;
using B2C.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Libraries;

[Collection("Backend")]
public class B2CTests
{
    [Fact]
    public void TokenRequestsCarryTheRightGrantScopeAndSecret()
    {
        var service = new B2C_ConfigureService();

        var password = service.GetUserCredentialsHeaders("kid@example.com", "Secret1!");
        var refresh = service.GetUserRefreshTokenCredentialsHeaders("rt-1");

        Assert.Equal("password", password["grant_type"]);
        Assert.Equal("local-secret", password["client_secret"]);
        Assert.Equal("https://alritra.local/alritra-client/Parent.ReadWrite openid offline_access", password["scope"]);
        Assert.Equal("refresh_token", refresh["grant_type"]);
        Assert.Equal("rt-1", refresh["refresh_token"]);
        Assert.False(refresh.ContainsKey("client_secret"));
        Assert.Equal(Configurations.ConfigurationManager.B2C.Instance + "alritra.local/B2C_1_ROPC/oauth2/v2.0/token", service.GetB2CAuthEndpoint());
        Assert.EndsWith("startswith(userPrincipalName,'o%27%27neil_example.com')", service.GetUserByEmailEndpoint("o'neil@example.com"));
    }

    [Theory]
    [InlineData("{\"error\":\"the request are invalid\"}", "The Username or Password is Incorrect. Try again.")]
    [InlineData("user already exists; Password", "Email Already Taken.")]
    [InlineData("Password too short", "Please Choose a Stronger Password.")]
    [InlineData("", "An unknown error occurred. Please try again.")]
    public async Task ErrorBodiesMapToUserMessages(string body, string expected)
    {
        var response = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(body) };

        Assert.Equal(expected, await B2CErrorHandler.HandleRequestMessageError(response));
    }

    private sealed class Unreachable : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => throw new HttpRequestException("No route to the sign-in service.");
    }

    [Fact]
    public async Task AFailedSignInReachesTheCallerAsItsOwnType()
    {
        using var provider = new ServiceCollection().AddApplicationInsights().AddB2C()
            .ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => new Unreachable()))
            .BuildServiceProvider();
        var b2c = provider.CreateScope().ServiceProvider.GetRequiredService<IB2CService>();

        await Assert.ThrowsAsync<B2CRequestException>(() => b2c.Authenticate("kid@example.com", "Passw0rd!"));
    }

    [Fact]
    public void CredentialsAreValidatedBeforeAUserIsBuilt()
    {
        var error = Assert.Throws<PasswordException>(() => new B2CUser("kid@example.com", "password"));
        Assert.Contains("uppercase letter, digit, symbol", error.Message);
        Assert.Throws<PasswordNullException>(() => Validator.ValidatePassword("Ab1!"));
        Assert.Throws<EmailException>(() => Validator.ValidateEmail("not an email"));
        Assert.Throws<EmailNullException>(() => Validator.ValidateEmail(" "));

        var user = new B2CUser("kid@example.com", "Passw0rd!");
        Assert.Equal("kid@example.com", user.Identities[0].IssuerAssignedId);
        Assert.Equal("kid", user.DisplayName);
    }
}
