using AlriTra.Core;
using ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

public class CoreServicesTests
{
    [Fact]
    public void EveryServiceThatCoreRegistersResolves()
    {
        var services = new ServiceCollection().AddCoreServices().AddApplicationInsights();
        using var provider = CoreHost.AddAppSuppliedServices(services).BuildServiceProvider();

        var failures = new List<string>();
        // Open generic types cannot be passed to GetService, so they are skipped; ToList takes a
        // snapshot of the registrations before any are resolved.
        foreach (var descriptor in services.Where(d => !d.ServiceType.IsGenericTypeDefinition).ToList())
        {
            try
            {
                Assert.NotNull(provider.GetService(descriptor.ServiceType));
            }
            catch (Exception ex)
            {
                // Failures are collected rather than thrown, so one run lists every service that
                // fails and the innermost cause of each.
                failures.Add($"{descriptor.ServiceType.Name}: {ex.GetBaseException().Message}");
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}
