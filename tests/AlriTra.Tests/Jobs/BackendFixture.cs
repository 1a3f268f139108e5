using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Stubs.Backend;
using ApplicationInsights;
using B2C.Contracts.Services;
using Configurations;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using Xunit;

namespace AlriTra.Tests.Jobs;

/// <summary>
/// Starts the backend stand-in on a free loopback port and points the shipped settings at it.
/// Tests that read those static settings join the "Backend" collection, so none runs while they change.
/// </summary>
public sealed class BackendFixture : IAsyncLifetime
{
    private WebApplication _backend = null!;

    public string Address { get; private set; } = string.Empty;

    public async Task InitializeAsync()
    {
        _backend = BackendStandIn.Build("http://127.0.0.1:0");
        await _backend.StartAsync();
        Address = BackendStandIn.GetAddress(_backend) + "/";
        ConfigurationManager.HttpClientSettings.BaseAddress = Address;
        ConfigurationManager.B2C.Instance = Address + "b2c/";
        ConfigurationManager.B2C.GraphInstance = Address + "graph/";
        ConfigurationManager.B2C.AzureAdInstance = Address + "aad/";
    }

    public async Task DisposeAsync() => await _backend.DisposeAsync();

    /// <summary>
    /// A fresh set of services, joined as the app joins them, signed in as the given user through
    /// B2C with the tokens stored where the app keeps them. The files the services keep through
    /// IFileSystem (offline queue, cache, pending sessions, device id) stay in memory, one set per
    /// sign-in.
    /// </summary>
    public async Task<ServiceProvider> SignInAsync(string email)
    {
        var services = CoreHost.AddAppSuppliedServices(new ServiceCollection().AddCoreServices().AddApplicationInsights());
        var provider = services.AddSingleton<IFileSystem>(new MockFileSystem()).BuildServiceProvider();
        var token = await provider.CreateScope().ServiceProvider.GetRequiredService<IB2CService>().Authenticate(email, "Passw0rd!");
        provider.GetRequiredService<ITokenStorageService>().StoreTokens(new(token.Access_Token, token.Refresh_Token));
        return provider;
    }

    /// <summary>What the stand-in keeps at a path, read with the signed-in user's token; null when nothing is there.</summary>
    public async Task<string?> StoredAsync(ServiceProvider provider, string path)
    {
        using var client = Client(provider);
        var response = await client.GetAsync(path);
        return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
    }

    /// <summary>Puts a document at a path of the stand-in, as the backend's own data.</summary>
    public async Task StoreAsync(ServiceProvider provider, string path, string json)
    {
        using var client = Client(provider);
        (await client.PutAsync(path, new StringContent(json, System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
    }

    /// <summary>Stores an active subscription for the family: the one way a family gets the paid plan here.</summary>
    public Task StorePaidPlanAsync(ServiceProvider provider, string familyId)
        => StoreAsync(provider, $"v2/subscriptions/{familyId}", """{"hasSubscription":true,"isActive":true,"status":"Active"}""");

    private HttpClient Client(ServiceProvider provider)
    {
        var client = new HttpClient { BaseAddress = new Uri(Address) };
        client.DefaultRequestHeaders.Authorization = new("Bearer", provider.GetRequiredService<ITokenStorageService>().RetrieveAccessToken());
        return client;
    }
}

[CollectionDefinition("Backend")]
public sealed class BackendCollection : ICollectionFixture<BackendFixture>
{
}
