namespace AlriTra.Services;

/// <summary>
/// Cache keys for scheduled interruption rules and family timezone.
/// </summary>
public static class ScheduledInterruptionCacheKeys
{
    /// <summary>
    /// The family id is appended as is, so blank ids give keys shared by every blank family.
    /// </summary>
    public static string Rules(string familyId) => $"scheduled_interruptions_{familyId}";

    public static string TimeZone(string familyId) => $"family_timezone_{familyId}";

    public static string TimeZoneConfigured(string familyId) => $"family_timezone_configured_{familyId}";
}
