namespace AlriTra.Services.DTO.Notifications;

/// <summary>
/// Why a child usage notification was raised, for the parent's "usage limit" badge.
/// Transported as a string, not an enum: AlriTra pins System.Text.Json at 9.x while
/// ASP.NET Core 10.1 serializes as 10.1.0, whose enum converter writes metadata-dependent
/// output with no depth bound — a nested enum member recurses until the stack overflows.
/// </summary>
public static class UsageViolationReason
{
    /// <summary>
    /// Values travel as plain strings and must match the server's spellings exactly; None means no
    /// violation.
    /// </summary>
    public const string None = "None";
    public const string QuotaExhausted = "QuotaExhausted";
    public const string OutsideAllowedHours = "OutsideAllowedHours";
    /// <summary>
    /// SecurityEvent is separate from the quota and hours reasons because it is not a time limit.
    /// </summary>
    public const string SecurityEvent = "SecurityEvent";
}
