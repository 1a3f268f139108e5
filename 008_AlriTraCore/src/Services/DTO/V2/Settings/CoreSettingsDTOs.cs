/*
 * Defines the request and settings shapes for household rules: a house-rule toggle, application
 * restrictions, a break timer, notification preferences, and usage limits. Usage limits nest
 * per-day quotas, a weekly allowance and allowed hours, and each of those is built from
 * TimeRangeDTO string pairs. The break-timer record is the only type with logic. It decides
 * whether the timer applies to a member and builds updated exempt lists without mutating its own
 * list.
 */
namespace AlriTra.Core.Services.DTO.V2.Settings;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;

public record ToggleHouseRuleDTO([Required] bool IsEnabled);

public record UpdateApplicationRestrictionsDTO(
    bool IsEnabled,
    [Required] string Enforcement,
    string Title = "Application Restriction",
    string Description = "",
    List<string> BlockedApps = null,
    List<string> BlockedCategories = null,
    List<string> AllowedApps = null);

/// <summary>
/// The defaults of 45, 15 and 5 minutes each fall inside their Range bounds, so a body that omits
/// them still satisfies the declared ranges.
/// </summary>
public record UpdateBreakTimerSettingsDTO(
    bool IsEnabled = false,
    [property: JsonConverter(typeof(EnforcementJsonConverter))] string Enforcement = "Warning",
    string Title = "Break Timer",
    string Description = "",
    [Range(1, 480)] int IntervalMinutes = 45,
    [Range(1, 60)] int BreakDurationMinutes = 15,
    [Range(0, 30)] int WarningMinutesBefore = 5,
    bool SuspendDuringQuietHours = false,
    [property: JsonConverter(typeof(TimeOnlyStringJsonConverter))] string QuietHoursStart = null,
    [property: JsonConverter(typeof(TimeOnlyStringJsonConverter))] string QuietHoursEnd = null,
    List<string> ExemptUserIds = null)
{
    /// <summary>True when the break timer is enabled and the member is not exempt.</summary>
    public bool AppliesTo(string memberUserId) => IsEnabled && !IsExempt(memberUserId);

    /// <summary>True when the supplied member row's <paramref name="memberUserId"/> is in the exempt list.</summary>
    public bool IsExempt(string memberUserId)
        => !string.IsNullOrEmpty(memberUserId) && (ExemptUserIds?.Contains(memberUserId) ?? false);

    /// <summary>Returns a new exempt list with the supplied member added or removed according to <paramref name="isExempt"/>.</summary>
    public List<string> WithExemption(string memberUserId, bool isExempt)
    {
        // Builds a fresh list, leaving ExemptUserIds untouched, and first drops every ordinal
        // match of the member. Re-adding once means duplicates collapse. For example,
        // ["a","b","a"] with "a" and true gives ["b","a"].
        var result = (ExemptUserIds ?? new List<string>()).Where(id => !string.Equals(id, memberUserId, StringComparison.Ordinal)).ToList();
        // A null or empty id can be removed but never added, which matches IsExempt treating such
        // ids as never exempt.
        if (isExempt && !string.IsNullOrEmpty(memberUserId)) result.Add(memberUserId);
        return result;
    }
}

public record UpdateNotificationPreferenceDTO(
    string NotificationType = "General",
    string Channel = "InApp",
    bool IsEnabled = true);

public class TimeRangeDTO
{
    /// <summary>
    /// These defaults span the whole day. They are plain strings and are not parsed or validated
    /// here.
    /// </summary>
    public string Start { get; set; } = "00:00";
    public string End { get; set; } = "23:59";
}

public class TimeQuotaDTO
{
    public int TimeLimitMinutes { get; set; }
    /// <summary>
    /// Nested objects start non-null, so a freshly constructed quota can be read without null
    /// checks.
    /// </summary>
    public TimeRangeDTO TimeRange { get; set; } = new();
}

public class UsageLimitByDayDTO
{
    public string Day { get; set; } = string.Empty;
    public TimeQuotaDTO Game { get; set; } = new();
    public TimeQuotaDTO ScreenTime { get; set; } = new();
}

public class WeeklyAllowanceDTO
{
    /// <summary>
    /// The nullable fields let an unset value be told apart from zero or false.
    /// </summary>
    public int? ScreenTimeMinutes { get; set; }
    public int? GameTimeMinutes { get; set; }
    public bool? IsEnabled { get; set; }
    public string Enforcement { get; set; } = "Warning";
}

public class UsageLimitsDTO
{
    public string UserId { get; set; } = string.Empty;

    public bool IsEnabled { get; set; }

    public string Enforcement { get; set; } = "Warning";

    public bool? DailyLimitIsEnabled { get; set; }

    /// <summary>
    /// Defaults to an empty array rather than null, so it can be enumerated without a check.
    /// </summary>
    public UsageLimitByDayDTO[] UsageLimitByDay { get; set; } = System.Array.Empty<UsageLimitByDayDTO>();

    /// <summary>
    /// WeeklyAllowance and AllowedHours have no default and stay null unless they are assigned.
    /// </summary>
    public WeeklyAllowanceDTO WeeklyAllowance { get; set; }

    public AllowedHoursDTO AllowedHours { get; set; }
}

public class AllowedHoursDTO
{
    public bool IsEnabled { get; set; }
    public string Enforcement { get; set; } = "Warning";
    public AllowedHoursDayDTO[] Days { get; set; } = System.Array.Empty<AllowedHoursDayDTO>();
}

public class AllowedHoursDayDTO
{
    public string Day { get; set; } = string.Empty;
    public TimeRangeDTO[] Game { get; set; } = System.Array.Empty<TimeRangeDTO>();
    public TimeRangeDTO[] ScreenTime { get; set; } = System.Array.Empty<TimeRangeDTO>();
}
