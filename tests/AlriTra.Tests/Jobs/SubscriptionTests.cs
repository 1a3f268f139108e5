using AlriTra.Core.Contracts.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class SubscriptionTests(BackendFixture backend)
{
    [Fact]
    public async Task UnpaidFamilyKeepsPaidFeaturesShutUntilTheBackendSaysPaid()
    {
        using var provider = await backend.SignInAsync("billing@example.com");
        var subscription = provider.GetRequiredService<ISubscriptionStatusService>();
        var features = provider.GetRequiredService<IFamilyFeaturesService>();
        var familyId = Guid.NewGuid().ToString();

        Assert.False((await subscription.GetSubscriptionStatusAsync(familyId))!.IsActive);
        Assert.False(await features.GetTimeBankEnabledAsync(familyId));
        Assert.False(await features.GetChoreRewardsEnabledAsync(familyId));
        Assert.Equal(1, await features.GetAllowedHoursWindowsPerDayMaxAsync(familyId));

        await backend.StoreAsync(provider, $"v2/subscriptions/{familyId}", """{"hasSubscription":true,"isActive":true,"status":"active"}""");
        await backend.StoreAsync(provider, $"v2/subscriptions/{familyId}/features",
            """{"features":[{"featureKey":"time_bank_enabled","boolValue":true},{"featureKey":"allowed_hours_windows_per_day_max","numericValue":3}]}""");

        Assert.False((await subscription.GetSubscriptionStatusAsync(familyId))!.IsActive);
        subscription.InvalidateCache();
        Assert.True((await subscription.GetSubscriptionStatusAsync(familyId))!.IsActive);
        Assert.True(await features.GetTimeBankEnabledAsync(familyId));
        Assert.Equal(3, await features.GetAllowedHoursWindowsPerDayMaxAsync(familyId));
    }
}
