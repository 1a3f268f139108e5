using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

/// <summary>What a child asks of a parent (more time, a quest's reward, another family) and the parent's answer, each seen on its page.</summary>
[Collection("Backend")]
public class FamilyRequestsViewModelTests(BackendFixture backend) : IDisposable
{
    private readonly WindowsParts _windows = new();
    private readonly string _familyId = Guid.NewGuid().ToString();
    private readonly string _child = "zoe-" + Guid.NewGuid().ToString("N")[..8];
    private readonly List<ServiceProvider> _signedIn = [];

    public void Dispose() => _signedIn.ForEach(provider => provider.Dispose());

    [Fact]
    public async Task AChildsRequestForMoreTimeIsApprovedAndTheChildMayAskAgain()
    {
        var kid = await SignInAsAsync(_child, paid: true);
        var parent = await SignInAsAsync("parent");
        async Task<RequestMoreTimeViewModel> OpenAsync(ServiceProvider user)
        {
            var vm = ActivatorUtilities.CreateInstance<RequestMoreTimeViewModel>(user);
            vm.OnNavigatedTo(null!);
            await WindowsParts.UntilAsync(() => !vm.IsLoading);
            return vm;
        }

        var asking = await OpenAsync(kid);
        (asking.SelectedLimitType, asking.RequestedMinutes) = ("GameTime", 20);
        await asking.CreateRequestCommand.ExecuteAsync(null);
        Assert.Single(asking.ChildPendingRequests);

        var answering = await OpenAsync(parent);
        var request = Assert.Single(answering.Children.Single().PendingRequests);
        await answering.ApproveRequestCommand.ExecuteAsync((request, null));
        Assert.Equal((null, 0), (answering.ErrorMessage, answering.Children.Single().PendingRequests.Count));

        var answered = await OpenAsync(kid);
        Assert.Equal([("Approved", 20)], answered.ChildHistoryRequests.Select(r => (r.Status, r.ApprovedMinutes ?? 0)));
        Assert.Empty(answered.ChildPendingRequests);
        answered.RequestedMinutes = 10;
        await answered.CreateRequestCommand.ExecuteAsync(null);
        Assert.Equal([10], answered.ChildPendingRequests.Select(r => r.RequestedMinutes));
    }

    [Fact]
    public async Task AQuestIsShownOnTheChildsBoardTurnedInAndApproved()
    {
        var kid = await SignInAsAsync(_child, paid: true);
        await backend.StoreAsync(kid, $"v2/usage/time-bank/{_child}/balances", """{"balances":{}}""");
        var chores = kid.GetRequiredService<IChoreRewardsService>();
        var quest = await chores.CreateChoreAsync(_child, new() { FamilyId = _familyId, Title = "Feed the cat", RewardMinutes = 15, LimitType = "GameTime" });
        var queue = ActivatorUtilities.CreateInstance<ApprovalCommitQueue>(kid, TimeProvider.System, _windows);
        var board = ActivatorUtilities.CreateInstance<ChildQuestBoardViewModel>(kid, ActivatorUtilities.CreateInstance<QuestDataLoader>(kid, queue, TimeProvider.System),
            (ILocalSettingsService)_windows, WindowsParts.Recorded<INotificationBadgeService>([]), TimeProvider.System, _windows);
        board.OnNavigatedTo(null!);
        await board.LoadTask!;

        board.RequestTurnInCommand.Execute(Assert.Single(board.ReadyQuests));
        await board.ConfirmTurnInCommand.ExecuteAsync(null);
        board.DismissTurnedInCommand.Execute(null);
        await chores.ApproveAsync(_child, quest.Id, _familyId);
        await board.RefreshCommand.ExecuteAsync(null);
        board.OnNavigatedFrom();

        Assert.Equal((null, 0, 0), (board.ErrorMessage, board.ReadyQuests.Count, board.WaitingQuests.Count));
        Assert.Equal(["Feed the cat"], board.Celebration!.Quests.Select(q => q.Title));
    }

    [Fact]
    public async Task AFamilySwitchRequestWaitsUntilTheChildCancelsIt()
    {
        var kid = await SignInAsAsync(_child);
        var other = Guid.NewGuid().ToString();
        await backend.StoreAsync(kid, "v2/user/families", $$"""{"families":[{"id":"{{_familyId}}","name":"Smith","isActive":true},{"id":"{{other}}","name":"Jones"}]}""");
        async Task<MyFamiliesViewModel> OpenAsync()
        {
            var vm = ActivatorUtilities.CreateInstance<MyFamiliesViewModel>(kid);
            vm.OnNavigatedTo(null!);
            await vm.OnNavigatedToTask!;
            return vm;
        }

        await (await OpenAsync()).RequestSwitchCommand.ExecuteAsync(other);
        var waiting = await OpenAsync();
        Assert.Equal((true, other), (waiting.HasPendingRequest, waiting.PendingRequest?.ToFamilyId));

        await (await OpenAsync()).CancelRequestCommand.ExecuteAsync(null);
        await waiting.RetryCommand.ExecuteAsync(null); // cancelled on another screen, then reloaded
        Assert.Equal((false, false, false), (waiting.HasError, waiting.HasPendingRequest, waiting.ShowDeniedNotice));
    }

    [Fact]
    public async Task AnUnpaidFamilysPresetsPageOffersTheUpgrade()
    {
        var parent = await SignInAsAsync("parent");
        var vm = ActivatorUtilities.CreateInstance<SchedulePresetsViewModel>(parent, (INavigationService)_windows, NullLogger<SchedulePresetsViewModel>.Instance);

        await vm.LoadAsync();

        Assert.Equal((true, null), (vm.ShowUpgrade, vm.ErrorMessage));
    }

    /// <summary>Signs in as a member of the test's family (a parent and the child), its plan paid when asked.</summary>
    private async Task<ServiceProvider> SignInAsAsync(string userId, bool paid = false)
    {
        var user = await backend.SignInAsMemberAsync(userId, _familyId, [_child], paid);
        _signedIn.Add(user);
        return user;
    }
}
