using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Core.Services.DTO.V2.Settings;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.Tests.Jobs;

[Collection("Backend")]
public class ChildRulesTests(BackendFixture backend)
{
    [Fact]
    public async Task SaveLimitsAllowedHoursAndBreakTimerThenReadThemBack()
    {
        using var provider = await backend.SignInAsync("rules@example.com");
        var settings = provider.GetRequiredService<ISettingsServiceV2>();
        var familyId = Guid.NewGuid().ToString();
        await settings.UpdateUsageLimitsAsync("kid", familyId, new UsageLimitsDTO
        {
            UserId = "kid",
            IsEnabled = true,
            UsageLimitByDay = [new() { Day = "Monday", ScreenTime = new() { TimeLimitMinutes = 120 }, Game = new() { TimeLimitMinutes = 60 } }],
            AllowedHours = new() { IsEnabled = true, Days = [new() { Day = "Monday", Game = [new() { Start = "16:00", End = "18:00" }] }] }
        });
        // The quiet-hours start is sent with seconds and comes back as "21:00".
        await settings.UpdateBreakTimerSettingsAsync(new(IsEnabled: true, IntervalMinutes: 30, QuietHoursStart: "21:00:00"), familyId);

        var limits = await settings.GetUsageLimitsAsync("kid", familyId);
        // Only Monday was sent, so exactly one day must come back.
        var monday = Assert.Single(limits.UsageLimitByDay);
        Assert.Equal((120, 60), (monday.ScreenTime.TimeLimitMinutes, monday.Game.TimeLimitMinutes));
        Assert.Equal("16:00", limits.AllowedHours.Days[0].Game[0].Start);
        var breaks = await settings.GetBreakTimerSettingsAsync(familyId);
        Assert.Equal((true, 30, "21:00"), (breaks.IsEnabled, breaks.IntervalMinutes, breaks.QuietHoursStart));
    }

    [Fact]
    public async Task CreateDailyAndWeeklyPresetsThenApplyTheWeeklyOne()
    {
        using var provider = await backend.SignInAsync("presets@example.com");
        var presets = provider.GetRequiredService<ISchedulePresetService>();
        var familyId = Guid.NewGuid().ToString();
        // The presets are read back raw from this path so the stored wire format is checked, not
        // only the round trip.
        var root = $"v2/families/{familyId}/schedule-presets";

        var daily = await presets.CreateDailyAsync(familyId, new() { Name = "School day", Definition = new() { ScreenTime = new() { TimeLimitMinutes = 90 } } });
        var weekly = await presets.CreateWeeklyAsync(familyId, new()
        {
            Name = "Term",
            Slots = [new() { Day = "Monday", Source = WeeklySchedulePresetSlotSource.DailyPreset, DailyPresetId = daily.Id }]
        });
        // The id is filled in by the create call.
        await presets.ApplyWeeklyAsync(familyId, weekly.Id!, new() { Target = SchedulePresetApplyTarget.Child, ChildUserId = "kid" });

        Assert.Contains("\"timeLimitMinutes\":90", await backend.StoredAsync(provider, root + "/daily"));
        Assert.Contains($"\"dailyPresetId\":\"{daily.Id}\"", await backend.StoredAsync(provider, root + "/weekly"));
        Assert.Contains("\"childUserId\":\"kid\"", await backend.StoredAsync(provider, $"{root}/weekly/{weekly.Id}/apply"));
    }
}
