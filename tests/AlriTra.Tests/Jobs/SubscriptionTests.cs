using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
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
        // A paid-only endpoint refuses an unpaid family with an entitlement error, not some other
        // failure.
        Assert.True((await Assert.ThrowsAsync<RequestException>(() => provider.GetRequiredService<ITimeBankService>().GetBalancesAsync("kid", familyId))).IsEntitlementError);

        await backend.StorePaidPlanAsync(provider, familyId);

        // Status is cached, so the new paid plan stays invisible until InvalidateCache is called.
        Assert.False((await subscription.GetSubscriptionStatusAsync(familyId))!.IsActive);
        subscription.InvalidateCache();
        Assert.True((await subscription.GetSubscriptionStatusAsync(familyId))!.IsActive);
        Assert.True(await features.GetTimeBankEnabledAsync(familyId));

        // Features come from this list, not only from the plan. A false flag turns the time bank
        // off again on a paid family, and numeric limits are read from numericValue.
        await backend.StoreAsync(provider, $"v2/subscriptions/{familyId}/features",
            """{"features":[{"featureKey":"time_bank_enabled","boolValue":false},{"featureKey":"allowed_hours_windows_per_day_max","numericValue":3}]}""");
        Assert.False(await features.GetTimeBankEnabledAsync(familyId));
        Assert.Equal(3, await features.GetAllowedHoursWindowsPerDayMaxAsync(familyId));
    }
}
