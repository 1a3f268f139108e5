/*
 * Decides which extension scopes (daily, weekly or both) a child may choose, based on a
 * usage-limit check result. FromUsageCheck maps a missing result, or one with neither limit
 * positive, to the shared Unknown instance, which allows every scope. Otherwise each scope is
 * available when its limit is positive, and the server's binding constraint is kept as
 * BlockingScope. Allows and DefaultScope read these flags to decide which duration chips are
 * enabled and which one starts selected.
 */
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Models;

/// <summary>Which time extension durations are meaningful for the child's current budget state.</summary>
public sealed class TimeExtensionScopeAvailability
{
    /// <summary>
    /// Used only by Unknown: it marks the state unknown and leaves both scopes available, so the
    /// picker still offers choices.
    /// </summary>
    private TimeExtensionScopeAvailability()
    {
        IsUnknown = true;
        IsDailyAvailable = true;
        IsWeeklyAvailable = true;
    }

    public TimeExtensionScopeAvailability(bool isDailyAvailable, bool isWeeklyAvailable, string? blockingScope = null)
    {
        IsDailyAvailable = isDailyAvailable;
        IsWeeklyAvailable = isWeeklyAvailable;
        BlockingScope = blockingScope;
    }

    /// <summary>
    /// All properties are get-only, so this one instance can be returned to every caller.
    /// </summary>
    public static TimeExtensionScopeAvailability Unknown { get; } = new();

    public static TimeExtensionScopeAvailability FromUsageCheck(UsageLimitCheckResultDTO? result)
    {
        if (result == null)
        {
            return Unknown;
        }

        // With both limits at zero, the result is Unknown (everything allowed), not an instance
        // where HasNoneAvailable is true.
        if (result.DailyLimit <= TimeSpan.Zero && result.WeeklyLimit <= TimeSpan.Zero)
        {
            return Unknown;
        }

        // Any binding constraint other than Daily or Weekly leaves BlockingScope null.
        var blockingScope = result.BindingConstraint switch
        {
            UsageLimitBindingConstraintDTO.Daily => TimeExtensionScope.Daily,
            UsageLimitBindingConstraintDTO.Weekly => TimeExtensionScope.Weekly,
            _ => null
        };

        return new TimeExtensionScopeAvailability(
            result.DailyLimit > TimeSpan.Zero,
            result.WeeklyLimit > TimeSpan.Zero,
            blockingScope);
    }

    public bool IsUnknown { get; }
    public bool IsDailyAvailable { get; }
    public bool IsWeeklyAvailable { get; }
    public bool IsBothAvailable => IsDailyAvailable && IsWeeklyAvailable;
    public string? BlockingScope { get; }
    public bool HasNoneAvailable => !IsDailyAvailable && !IsWeeklyAvailable;

    public bool Allows(string? scope)
    {
        // Both requires both limits; a null or unrecognised scope is judged as Daily.
        return TimeExtensionScope.Normalize(scope) switch
        {
            TimeExtensionScope.Both => IsBothAvailable,
            TimeExtensionScope.Weekly => IsWeeklyAvailable,
            _ => IsDailyAvailable
        };
    }

    /// <summary>Scope to use on initial render. Null means no duration chips are selectable.</summary>
    public string? DefaultScope()
    {
        // The order of preference is the blocking scope if it is allowed, then Daily, then Weekly,
        // else null; Both is never chosen. For example, with a daily limit of 0, a weekly limit of
        // 5 h and a Daily binding constraint, the blocking scope is not allowed and Daily is
        // unavailable, so Weekly is returned.
        if (!string.IsNullOrEmpty(BlockingScope) && Allows(BlockingScope))
        {
            return TimeExtensionScope.Normalize(BlockingScope);
        }

        if (IsDailyAvailable)
        {
            return TimeExtensionScope.Daily;
        }

        if (IsWeeklyAvailable)
        {
            return TimeExtensionScope.Weekly;
        }

        return null;
    }
}
