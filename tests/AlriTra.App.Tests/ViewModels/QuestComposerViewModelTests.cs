using System.Text.Json;
using AlriTra.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

/// <summary>
/// Every class in this collection shares one BackendFixture and runs one after another, so stored
/// data outlives a single test.
/// </summary>
[Collection("Backend")]
public class QuestComposerViewModelTests(BackendFixture backend) : IDisposable
{
    private readonly WindowsParts _windows = new();
    private readonly string _familyId = Guid.NewGuid().ToString();
    /// <summary>
    /// Child ids carry this per-test suffix, so quests written by another test in the shared
    /// backend never show up here.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Set by OpenAsync, so a test that fails before opening leaves it null, which is why Dispose
    /// uses ?.
    /// </summary>
    private ServiceProvider _core = null!;

    public void Dispose() => _core?.Dispose();

    [Fact]
    public async Task ANewQuestNeedsANameAndAChildThenIsCreatedForTheChosenChild()
    {
        string ann = "ann-" + _tag, ben = "ben-" + _tag;
        var vm = await OpenAsync(new FamilyMemberCard { UserId = ben, Name = "Ben" }, ann, ben);
        // Opening from a member card preselects only that child.
        Assert.Equal([false, true], vm.Children.Select(c => c.IsSelected));

        await vm.SubmitCommand.ExecuteAsync(null);
        Assert.Equal("Give the quest a name.", vm.ErrorMessage);

        // Picking a template fills the name, so the next submit fails on the child check instead;
        // this one gives "Tidy your room" for 30 minutes.
        vm.Templates[1].IsSelected = true;
        vm.Children[1].IsSelected = false;
        await vm.SubmitCommand.ExecuteAsync(null);
        Assert.Equal("Pick at least one child.", vm.ErrorMessage);
        // Neither failed submit navigates.
        Assert.Empty(_windows.Visited);

        vm.Children[1].IsSelected = true;
        await vm.SubmitCommand.ExecuteAsync(null);

        // A create is posted as an array at the child's list path; Single also proves only one
        // quest was sent.
        var sent = (await SentAsync<CreateChoreRewardRequestDTO[]>($"v2/ChoreRewards/{ben}")).Single();
        Assert.Equal((_familyId, "Tidy your room", 30, "ScreenTime", "Medium", "Once"), (sent.FamilyId, sent.Title, sent.RewardMinutes, sent.LimitType, sent.EffortTier, sent.Repeat));
        // Ann's list is still the "[]" that OpenAsync seeded.
        Assert.Equal("[]", await backend.StoredAsync(_core, $"v2/ChoreRewards/{ann}"));
        Assert.Equal(["back"], _windows.Visited);
    }

    /// <summary>
    /// Editing saves the quest back for its children, creates it for a newly chosen child, takes
    /// it from an unchosen one and leaves a child who already turned it in alone.
    /// </summary>
    [Fact]
    public async Task EditingAQuestUpdatesCreatesAndRemovesPerChildButNeverTouchesATurnedInOne()
    {
        string ann = "ann-" + _tag, ben = "ben-" + _tag, cat = "cat-" + _tag, dan = "dan-" + _tag;
        // Quest ids follow the child, e.g. "ann-<tag>-q", which the per-quest paths below rely on.
        ChoreRewardItem Chore(string child, string status) => new() { Id = child + "-q", ChildUserId = child, Title = "Dishes", RewardLimitType = "ScreenTime", RewardMinutes = 15, EffortTier = "Easy", Repeat = "Daily", Status = status };
        var vm = await OpenAsync(new QuestEditRequest([Chore(ann, "Available"), Chore(ben, "PendingApproval"), Chore(dan, "Available")]), ann, ben, cat, dan);
        foreach (var child in new[] { ben, dan })
        {
            // Only Ben and Dan get a stored quest: Ben's must survive untouched and Dan's must be
            // removed.
            await backend.StoreAsync(_core, $"v2/ChoreRewards/{child}/{child}-q", """{"title":"Dishes"}""");
        }

        Assert.Equal(("Dishes", "Daily", 15), (vm.Title, vm.SelectedRepeat.Value, vm.SelectedMinutes.Minutes));
        Assert.Equal([true, true, false, true], vm.Children.Select(c => c.IsSelected));
        // A child whose quest is PendingApproval is locked.
        Assert.Equal([false, true, false, false], vm.Children.Select(c => c.IsLocked));

        // The trailing space is trimmed on save, as both payloads show.
        vm.Title = "Dry the dishes ";
        // The second reward type is sent as "GameTime".
        vm.RewardTypes[1].IsSelected = true;
        vm.Children[2].IsSelected = true;
        vm.Children[3].IsSelected = false;
        await vm.SubmitCommand.ExecuteAsync(null);

        Assert.Null(vm.ErrorMessage);
        var updated = await SentAsync<UpdateChoreRewardRequestDTO>($"v2/ChoreRewards/{ann}/{ann}-q");
        var created = (await SentAsync<CreateChoreRewardRequestDTO[]>($"v2/ChoreRewards/{cat}")).Single();
        Assert.Equal(("Dry the dishes", "GameTime", 15, "Easy", "Daily"), (updated.Title, updated.LimitType, updated.RewardMinutes, updated.EffortTier, updated.Repeat));
        Assert.Equal(("Dry the dishes", "GameTime", 15, "Easy", "Daily"), (created.Title, created.LimitType, created.RewardMinutes, created.EffortTier, created.Repeat));
        // The unchosen child's quest is gone.
        Assert.Null(await backend.StoredAsync(_core, $"v2/ChoreRewards/{dan}/{dan}-q"));
        // The locked child's quest keeps its old title.
        Assert.Contains("\"title\":\"Dishes\"", await backend.StoredAsync(_core, $"v2/ChoreRewards/{ben}/{ben}-q"));
    }

    /// <summary>The composer as the app builds it, over the family the real quest loader reads.</summary>
    private async Task<QuestComposerViewModel> OpenAsync(object parameter, params string[] children)
    {
        _core = await backend.SignInAsync("composer@example.com");
        await backend.FamilyAsync(_core, _familyId, children);
        await backend.StorePaidPlanAsync(_core, _familyId);
        foreach (var child in children)
        {
            // Every child starts with an empty quest list and an empty time bank, so the loader
            // finds each one.
            await backend.StoreAsync(_core, $"v2/ChoreRewards/{child}", "[]");
            await backend.StoreAsync(_core, $"v2/usage/time-bank/{child}/balances", """{"balances":{}}""");
        }

        // ActivatorUtilities fills any constructor parameter the container lacks from these
        // arguments; _windows stands in for all the Windows-only services.
        var queue = ActivatorUtilities.CreateInstance<ApprovalCommitQueue>(_core, TimeProvider.System, _windows);
        var loader = ActivatorUtilities.CreateInstance<QuestDataLoader>(_core, queue, TimeProvider.System);
        var vm = ActivatorUtilities.CreateInstance<QuestComposerViewModel>(_core, loader, (INavigationService)_windows);
        // Loading starts here but is not awaited.
        vm.OnNavigatedTo(parameter);
        // Counting the children too prevents an early return while IsLoading is still false before
        // the load begins.
        await WindowsParts.UntilAsync(() => !vm.IsLoading && vm.Children.Count == children.Length);
        return vm;
    }

    /// <summary>
    /// JsonSerializerOptions.Web matches the camelCase names the app sends.
    /// </summary>
    private async Task<T> SentAsync<T>(string path)
        => JsonSerializer.Deserialize<T>((await backend.StoredAsync(_core, path))!, JsonSerializerOptions.Web)!;
}
