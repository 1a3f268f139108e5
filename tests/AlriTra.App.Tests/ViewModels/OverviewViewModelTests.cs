using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

[Collection("Backend")]
public class OverviewViewModelTests(BackendFixture backend) : IDisposable
{
    private readonly string _familyId = Guid.NewGuid().ToString();
    private readonly List<OverviewViewModel> _opened = [];
    private ServiceProvider _core = null!;

    /// <summary>
    /// View models are disposed before the provider they were built from.
    /// </summary>
    public void Dispose()
    {
        _opened.ForEach(vm => vm.Dispose());
        _core?.Dispose();
    }

    /// <summary>
    /// A live overview is kept on disk as a snapshot; the next visit shows it again from there
    /// (cards, requests, weekly bars, the chosen child) while a refresh that brings no module back
    /// leaves it in place.
    /// </summary>
    [Fact]
    public async Task TheLastLiveOverviewIsShownAgainFromDiskWhenTheNextLoadBringsNothing()
    {
        _core = await backend.SignInAsync("overview-vm@example.com");
        var user = _core.GetRequiredService<IUserInfoStorageService>();
        // These are the user, family and role the overview is loaded for.
        user.SaveOId("overview-vm");
        user.SaveFamilyId(_familyId);
        user.SaveFamilyRole("Parent");
        await backend.StoreAsync(_core, "v2/overview", Overview("available"));

        var live = Shown(await OpenAsync());
        // Ann's 120-minute limit minus her 30 used minutes leaves "1h 30 min remaining". Ben has
        // no limits, so he shows 0/0 and "No limit".
        Assert.StartsWith("The Smith Family | Ann | Ann 30/120 12/60 1h 30 min remaining quests 2, Ben 5/0 0/0 No limit quests 0 | Ben: + 15m Game Time Daily | ", live);
        // Today's bar: 30 minutes is 0.5 hours and 12 minutes is 0.2 hours.
        Assert.Contains(" 0.5/0.2", live);

        // The snapshots are invalidated so the second open asks the backend again and receives
        // only failed modules.
        _core.GetRequiredService<IOverviewSnapshotCoordinator>().InvalidateAll();
        await backend.StoreAsync(_core, "v2/overview", Overview("failed"));
        // Every module failed, yet the page matches the live one, because it is shown from the
        // snapshot on disk.
        Assert.Equal(live, Shown(await OpenAsync()));
    }

    private async Task<OverviewViewModel> OpenAsync()
    {
        var vm = ActivatorUtilities.CreateInstance<OverviewViewModel>(
            _core, (INavigationService)new WindowsParts(), WindowsParts.Unused<IUsageStorageService>(), NullLogger<OverviewViewModel>.Instance);
        _opened.Add(vm);
        vm.OnNavigatedTo(null!);
        // The wait covers both cards, so a half-filled page is never compared.
        await WindowsParts.UntilAsync(() => !vm.IsLoading && !vm.IsRefreshing && vm.FamilyMemberCards.Count == 2);
        return vm;
    }

    /// <summary>
    /// Invariant formatting keeps the hours as "0.5" under any culture, so the two opens compare
    /// equally.
    /// </summary>
    private static string Shown(OverviewViewModel vm) => string.Join(" | ",
        vm.FamilyName,
        vm.SelectedChild?.Name,
        string.Join(", ", vm.FamilyMemberCards.Select(c => $"{c.Name} {c.ScreenUsageMinutes}/{c.ScreenLimitMinutes} {c.GameUsageMinutes}/{c.GameLimitMinutes} {c.ScreenTimeText} quests {c.PendingQuestApprovalCount}")),
        string.Join(", ", vm.PendingRequests.Select(r => $"{r.ChildName}: {r.RequestedAmountText} {r.RequestedScope}")),
        string.Join(", ", vm.WeeklyBarPoints.Select(p => FormattableString.Invariant($"{p.DayLabel} {p.ScreenTimeHours}/{p.GameTimeHours}"))));

    /// <summary>
    /// The one status is applied to every module.
    /// </summary>
    private string Overview(string status)
    {
        // Today is taken in UTC, the same day the request's createdAtUtc and the weekly entry use.
        var today = DateTime.UtcNow.ToString("yyyy-MM-dd");
        return $$"""
            {"role":"Parent","activeFamily":{"familyId":"{{_familyId}}","name":"Smith"},"parent":{
             "children":{"status":"{{status}}","data":[
               {"child":{"userId":"ann","name":"Ann"},"todayUsage":{"screenTimeMinutes":30,"gameTimeMinutes":12},
                "screenTimeLimit":{"isEnabled":true,"resolvedMinutes":120},"gameTimeLimit":{"isEnabled":true,"resolvedMinutes":60} },
               {"child":{"userId":"ben","name":"Ben"},"todayUsage":{"screenTimeMinutes":5} }]},
             "pendingTimeExtensionRequests":{"status":"{{status}}","data":[
               {"requestId":"r1","childUserId":"ben","limitType":"GameTime","requestedScope":"Today","requestedMinutes":15,"status":"Pending","createdAtUtc":"{{today}}T08:00:00Z"}]},
             "pendingQuestApprovals":{"status":"{{status}}","data":[{"childUserId":"ann","pendingCount":2}]},
             "selectedChildWeeklyUsage":{"status":"{{status}}","data":{"childUserId":"ann","days":[{"date":"{{today}}","totalScreenTimeMinutes":30,"totalGameTimeMinutes":12}]} } } }
            """;
    }
}
