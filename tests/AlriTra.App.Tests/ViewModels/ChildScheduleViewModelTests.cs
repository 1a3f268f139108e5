using System.Text.Json;
using AlriTra.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

[Collection("Backend")]
public class ChildScheduleViewModelTests(BackendFixture backend) : IDisposable
{
    private const string MondayRules = """
        {"isEnabled":true,"usageLimitByDay":[{"day":"Monday","screenTime":{"timeLimitMinutes":120},"game":{"timeLimitMinutes":60}}],
         "allowedHours":{"isEnabled":true,"days":[{"day":"Monday","screenTime":[
            {"start":"07:00","end":"08:00"},{"start":"10:00","end":"10:00"},{"start":"late","end":"09:00"}]}]}}
        """;

    private readonly WindowsParts _windows = new();
    private readonly string _familyId = Guid.NewGuid().ToString();
    private readonly string _child = "kim-" + Guid.NewGuid().ToString("N")[..8];
    private ServiceProvider _core = null!;

    public void Dispose() => _core?.Dispose();

    /// <summary>
    /// Stored allowed hours that don't parse or are empty are dropped; a changed limit and an
    /// added window count as two changes, and what is saved is what the page shows when reopened.
    /// </summary>
    [Fact]
    public async Task EditedLimitsAndAllowedHoursAreSavedAndReopenAsSaved()
    {
        var vm = await OpenAsync(MondayRules);
        var monday = Monday(vm);
        Assert.Equal(["07:00–08:00"], monday.ScreenWindows.Select(w => w.Label));
        Assert.False(vm.CanSave);

        monday.GameTimeLimitMinutes = 90;
        monday.ScreenWindows.Add(new AllowedHourWindow(5 * 60, 6 * 60));
        vm.OnAllowedHoursChanged();
        Assert.Equal((2, true), (vm.UnsavedChangeCount, vm.CanSave));
        await vm.SaveCommand.ExecuteAsync(null);
        Assert.False(vm.HasUnsavedChanges || vm.HasError);

        var reopened = Monday(await OpenAsync());
        Assert.Equal((120, 90), (reopened.ScreenTimeLimitMinutes, reopened.GameTimeLimitMinutes));
        Assert.Equal(["05:00–06:00", "07:00–08:00"], reopened.ScreenWindows.Select(w => w.Label));
    }

    /// <summary>Gaming may not exceed screen time, for a day or for the weekly allowance.</summary>
    [Fact]
    public async Task GamingAboveScreenTimeBlocksSaving()
    {
        var vm = await OpenAsync(MondayRules);
        var monday = Monday(vm);

        monday.GameTimeLimitMinutes = 150;
        Assert.False(vm.CanSave);
        monday.GameTimeLimitMinutes = 120;
        Assert.True(vm.CanSave);

        (vm.WeeklyAllowanceEnabled, vm.WeeklyScreenMinutes, vm.WeeklyGameMinutes) = (true, 600, 900);
        Assert.True(vm.HasWeeklyAllowanceError);
        Assert.False(vm.CanSave);
        vm.WeeklyGameMinutes = 0;
        Assert.True(vm.CanSave);
    }

    /// <summary>
    /// A break whose window starts and ends together is refused without a request; a valid one
    /// is created for the child with one window per picked day.
    /// </summary>
    [Fact]
    public async Task ABreakIsCheckedThenCreatedForTheChildOnThePickedDays()
    {
        var vm = await OpenAsync("""{"isEnabled":true}""");
        vm.StartNewBreak("Bedtime");
        var draft = vm.DraftBreak!;
        draft.ApplyDayPreset(ScheduledBreakDayPreset.Weekend);
        draft.EditWindows[0].To = draft.EditWindows[0].From;

        await vm.SaveBreakEditAsync(draft);
        Assert.Equal("21:00 starts and ends at the same time.", draft.EditError);
        Assert.DoesNotContain(_child, await backend.StoredAsync(_core, "v2/settings/house-rules/scheduled-interruptions") ?? "");

        draft.EditWindows[0].To = "22:30";
        await vm.SaveBreakEditAsync(draft);

        Assert.Null(vm.DraftBreak);
        var sent = JsonSerializer.Deserialize<ScheduledInterruptionRuleCreateDTO>((await backend.StoredAsync(_core, "v2/settings/house-rules/scheduled-interruptions"))!, JsonSerializerOptions.Web)!;
        Assert.Equal(("Bedtime", _child), (sent.Title, sent.TargetUserIds.Single()));
        Assert.Equal(["Saturday 21:00-22:30", "Sunday 21:00-22:30"], sent.Windows.Select(w => $"{w.Day} {w.Start}-{w.End}"));
    }

    private static DayScheduleItem Monday(ChildScheduleViewModel vm) => vm.Days.Single(d => d.DayName == "Monday");

    /// <summary>
    /// The child's schedule page as the app builds it, opened from the child's card; the stored
    /// limits are put first when given.
    /// </summary>
    private async Task<ChildScheduleViewModel> OpenAsync(string? storedLimits = null)
    {
        if (_core is null)
        {
            _core = await backend.SignInAsync("schedule@example.com");
            await backend.FamilyAsync(_core, _familyId, _child);
            await backend.StoreAsync(_core, "v2/settings/house-rules", "[]");
        }

        if (storedLimits is not null)
        {
            await backend.StoreAsync(_core, $"v2/settings/{_familyId}/members/{_child}/usage-limits", storedLimits);
        }

        var vm = ActivatorUtilities.CreateInstance<ChildScheduleViewModel>(
            _core, (ILocalSettingsService)_windows, (IUsageSettingsService)_windows, (INavigationService)_windows,
            new ScheduledInterruptionRuntimeCache(), NullLogger<ChildScheduleViewModel>.Instance);
        vm.OnNavigatedTo(new FamilyMemberCard { UserId = _child, Name = "Kim" });
        await WindowsParts.UntilAsync(() => vm.Days.Count == 7 && !vm.IsLoading);
        Assert.False(vm.HasError);
        return vm;
    }
}
