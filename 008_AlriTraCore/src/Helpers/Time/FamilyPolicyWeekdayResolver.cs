using AlriTra.Core.Contracts.Services.V2;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Resolves the active family's policy weekday once, so
/// parent and child surfaces agree on week boundaries regardless of the
/// device's local timezone (e.g. a Monday-1am-UTC instant is Sunday evening
/// for a New York family).
/// </summary>
public static class FamilyPolicyWeekdayResolver
{
    public static async Task<DayOfWeek> ResolveAsync(ISettingsServiceV2? settingsService, string? familyId)
        => (await FamilyPolicyDayResolver.ResolveAsync(settingsService, familyId, DateTime.UtcNow)).DayOfWeek;
}
