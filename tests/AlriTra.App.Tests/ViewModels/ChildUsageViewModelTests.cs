using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

[Collection("Backend")]
public class ChildUsageViewModelTests(BackendFixture backend) : IDisposable
{
    private readonly string _child = "ivy-" + Guid.NewGuid().ToString("N")[..8];
    private readonly List<string> _calls = [];
    private ServiceProvider _core = null!;

    public void Dispose() => _core?.Dispose();

    /// <summary>Today's bar of the weekly chart shows the day's screen time as screen time and its game time as game time.</summary>
    [Fact]
    public async Task TheWeeklyChartKeepsScreenAndGameTimeApart()
    {
        await SignInAsync();
        // The date is the local today, so the entry lands on the chart's last bar.
        await backend.StoreAsync(_core, $"v2/usage/statistics/last7days/{_child}",
            $$"""[{"date":"{{DateTime.Now:yyyy-MM-dd}}T00:00:00","totalScreenTime":"01:30:00","totalGameTime":"00:20:00"}]""");
        var vm = ActivatorUtilities.CreateInstance<WeeklyUsageViewModel>(_core, WindowsParts.Recorded<IUsageStorageService>(_calls));

        await vm.LoadStatistics();

        // "01:30:00" is 1.5 hours. "00:20:00" is 20/60 ≈ 0.333 hours, rounded here to 0.33.
        Assert.Equal((1.5, 0.33), (vm.ScreenTimeUsage!.Last(), Math.Round(vm.GameTimeUsage!.Last(), 2)));
    }

    /// <summary>A child's request for more time is confirmed on the page once it is sent, and the form is ready again for the other kind only.</summary>
    [Fact]
    public async Task ASentRequestForMoreTimeIsConfirmed()
    {
        await SignInAsync(paid: true);
        var vm = ActivatorUtilities.CreateInstance<ChildOverviewViewModel>(_core, (INavigationService)new WindowsParts(),
            WindowsParts.Recorded<IScreenTimeTrackingService>(_calls), WindowsParts.Recorded<IGameTimeTrackingService>(_calls),
            WindowsParts.Recorded<IBreakTimerTrackingService>(_calls), NullLogger<ChildOverviewViewModel>.Instance);
        vm.OnNavigatedTo(null!);
        await WindowsParts.UntilAsync(() => !vm.IsLoading);

        vm.SelectedLimitType = "GameTime";
        vm.RequestedMinutes = 45;
        await vm.SubmitTimeRequestCommand.ExecuteAsync(null);

        Assert.Equal(("Request submitted — your parents will review it.", null), (vm.RequestSuccessMessage, vm.RequestErrorMessage));
        // After sending, the form resets to ScreenTime with 30 minutes.
        Assert.Equal(("ScreenTime", 30), (vm.SelectedLimitType, vm.RequestedMinutes));
        Assert.Contains("\"requestedMinutes\":45", await backend.StoredAsync(_core, $"v2/usage/time-extension-requests/{_child}"));
        // Switching back to GameTime: a request of that kind is now pending, so a second one can't
        // be sent.
        vm.SelectedLimitType = "GameTime";
        Assert.Equal((true, false), (vm.HasPendingRequestForSelectedType, vm.CanSubmitTimeRequest));
    }

    /// <summary>
    /// Each sign-in uses a new family id.
    /// </summary>
    private async Task SignInAsync(bool paid = false)
        => _core = await backend.SignInAsMemberAsync(_child, Guid.NewGuid().ToString(), [_child], paid);
}
