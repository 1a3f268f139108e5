using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace AlriTra.AppTests;

public class AppRegistrationTests
{
    /// <summary>
    /// Every service, page and view model the app registers can be built from the registrations:
    /// each constructor's dependencies are registered too. Nothing is constructed, so no window is
    /// needed.
    /// </summary>
    [Fact]
    public void EveryRegistrationCanBeBuiltFromTheOthers()
    {
        var services = new ServiceCollection();
        var configuration = new ConfigurationBuilder().Build();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddLogging();
        AlriTra.App.ConfigureServices(new HostBuilderContext(new Dictionary<object, object>()) { Configuration = configuration }, services);

        var error = Record.Exception(() => services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true }).Dispose());

        Assert.Null(error);
    }
}
