using System.Diagnostics;
using AlriTra.Core.Services.Time;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Resolves the active family-policy clock once per request or scenario.
/// The device local zone is never a valid fallback for family policy.
/// </summary>
public static class PolicyClockFactory
{
    private static readonly TimeZoneIdNormalizer DefaultNormalizer = new();
    private static readonly SystemTimeZoneDetector DeviceDetector = new();

    public static IPolicyClock ForFamilyPolicy(
        string? timeZoneId,
        bool timeZoneConfigured,
        Func<DateTime>? utcNowProvider = null)
    {
        // An unconfigured zone always yields the fixed clock, whatever id is passed, so the device
        // zone is never used.
        if (!timeZoneConfigured)
        {
            return new FixedPolicyClock(utcNowProvider ?? (() => DateTime.UtcNow));
        }

        return ForFamilyTimeZone(timeZoneId, utcNowProvider);
    }

    /// <summary>
    /// Use only when the user explicitly elected device-local time or during
    /// guided setup before a family timezone is configured.
    /// </summary>
    public static IPolicyClock ForDeviceLocal(Func<DateTime>? utcNowProvider = null)
        => ForFamilyTimeZone(DeviceLocalTimeZoneId(), utcNowProvider);

    public static string? DeviceLocalTimeZoneId()
    {
        return DeviceDetector.Detect().CanonicalId;
    }

    public static IPolicyClock ForFamilyTimeZone(
        string? timeZoneId,
        Func<DateTime>? utcNowProvider = null)
    {
        // An unrecognized id is traced as a warning and replaced with UTC rather than throwing.
        if (!DefaultNormalizer.TryNormalize(timeZoneId, out var canonical, out var error))
        {
            Trace.TraceWarning(
                "Invalid family timezone '{0}': {1}. Falling back to UTC.",
                timeZoneId,
                error ?? "unknown");
            canonical = "UTC";
        }

        // Normalized UTC aliases go to the fixed clock, since ZonedPolicyClock refuses them.
        if (TimeZoneIds.IsUtcAlias(canonical))
        {
            return new FixedPolicyClock(utcNowProvider ?? (() => DateTime.UtcNow));
        }

        return new ZonedPolicyClock(canonical, utcNowProvider);
    }
}
