using AlriTra.Contracts.Services;
using AlriTra.Models;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

/// <summary>
/// This test shares the backend with the other "Backend" tests and runs serially with them.
/// </summary>
[Collection("Backend")]
public class ChildControlsViewModelTests(BackendFixture backend)
{
    /// <summary>
    /// A family that never paid is offered the upgrade in place of the time bank; once its plan is
    /// paid the child's balance shows.
    /// </summary>
    [Fact]
    public async Task AnUnpaidFamilyIsOfferedTheUpgradeInPlaceOfTheTimeBank()
    {
        var familyId = Guid.NewGuid().ToString();
        var child = "max-" + Guid.NewGuid().ToString("N")[..8];
        using var core = await backend.SignInAsync("controls@example.com");
        await backend.FamilyAsync(core, familyId, child);
        var windows = new WindowsParts();
        var vm = ActivatorUtilities.CreateInstance<ChildControlsViewModel>(core, (ILocalSettingsService)windows,
            (INavigationService)windows, (IUsageSettingsService)windows, NullLogger<ChildControlsViewModel>.Instance);
        // Opening is repeated, so each call navigates to the card again and waits until loading
        // ends. The second visit reads the state stored in between.
        async Task OpenAsync()
        {
            vm.OnNavigatedTo(new FamilyMemberCard { UserId = child, Name = "Max" });
            await WindowsParts.UntilAsync(() => !vm.IsLoading);
        }

        await OpenAsync();
        // An unpaid family sees the upgrade, and the page does not report it as an error.
        Assert.Equal((true, false), (vm.ShowTimeBankUpgrade, vm.HasTimeBankError));

        // The plan, the feature flag and the balance are all stored before reopening. A balance of
        // 45 minutes shows as "45m".
        await backend.StorePaidPlanAsync(core, familyId);
        await backend.StoreAsync(core, $"v2/subscriptions/{familyId}/features", """{"features":[{"featureKey":"time_bank_enabled","boolValue":true}]}""");
        await backend.StoreAsync(core, $"v2/usage/time-bank/{child}/balances", """{"balances":{"screenTime":45}}""");
        await OpenAsync();
        Assert.Equal((false, false, "45m"), (vm.ShowTimeBankUpgrade, vm.HasTimeBankError, vm.ScreenTimeBankBalance));
    }
}
