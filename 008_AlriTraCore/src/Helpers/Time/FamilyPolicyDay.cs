using Microsoft.Extensions.Logging;
using AlriTra.Core.Contracts.Services.V2;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Resolved family-policy local day. Calendar dates and weekdays must come
/// from this resolved value rather than from local-computer DateTime.Now or
/// DateTime.Today.
/// </summary>
public sealed record FamilyPolicyDay(
    DateOnly Date,
    DayOfWeek DayOfWeek,
    IPolicyClock Clock)
{
    /// <summary>
    /// Stable yyyy-MM-dd key for cache/server query contracts.
    /// </summary>
    public string DateKey => Date.ToString("yyyy-MM-dd");
}

/// <summary>
/// Resolves the active family's policy day exactly once using the server's
/// injected UTC clock as the instant. Every caller that needs a stable
/// calendar-week or day context should go through this resolver so cache
/// keys, HTTP query dates, and UI copy all agree on the same effective civil
/// date.
/// </summary>
public static class FamilyPolicyDayResolver
{
    public static async Task<FamilyPolicyDay> ResolveAsync(
        ISettingsServiceV2? settingsService,
        string? familyId,
        DateTime utcNow,
        ILogger? logger = null)
    {
        if (settingsService is not null && !string.IsNullOrWhiteSpace(familyId))
        {
            try
            {
                var timeZone = await settingsService.GetFamilyTimeZoneAsync(familyId);
                var clock = PolicyClockFactory.ForFamilyPolicy(
                    timeZone?.TimeZoneId,
                    timeZone?.IsConfigured ?? false,
                    () => utcNow);
                // The same utcNow drives the clock and the resolved day, so Date and DayOfWeek
                // describe one instant.
                return FromClock(clock, utcNow);
            }
            catch (Exception ex)
            {
                // Any failure while loading the zone, including a bad id, is logged at debug level
                // and falls through to a UTC day rather than propagating.
                logger?.LogDebug(ex,
                    "Falling back to UTC policy day for family {FamilyId}.",
                    familyId);
            }
        }

        // With no service or no family id the day is always resolved in UTC, never in the device's
        // zone.
        return FromClock(PolicyClockFactory.ForFamilyPolicy(null, false, () => utcNow), utcNow);
    }

    private static FamilyPolicyDay FromClock(IPolicyClock clock, DateTime utcNow)
        => new(
            Date: clock.GetDay(utcNow),
            DayOfWeek: clock.GetDayOfWeek(utcNow),
            Clock: clock);
}
