using AlriTra.Core.Models.Usage;

namespace AlriTra.Core.Models.Family;

/// <summary>
/// A child's limits per day of the week, with the warning and break-timer settings that go with
/// them.
/// </summary>
public class FamilyMemberUsageLimits
{
    /// <summary>
    /// Stands for a disabled daily limit: a day long, so it is never reached.
    /// </summary>
    public static readonly TimeSpan NoDailyLimit = TimeSpan.FromHours(24);

    public Guid Id { get; set; }
    public Guid FamilyUserId { get; set; }
    public UsageLimitByDay[] UsageLimitByDay { get; set; } = Array.Empty<UsageLimitByDay>();
    public UsageWarnings Warnings { get; set; } = new UsageWarnings();
    public UsageBreakTimer BreakTimer { get; set; } = new UsageBreakTimer();
    public bool DailyLimitEnabled { get; set; } = true;
    public bool AllowedHoursEnabled { get; set; } = true;

    /// <summary>
    /// The game limit of the given day (today when none is given), or null when that day has none.
    /// </summary>
    public GameLimit? GetTodaysGameLimit(DayOfWeek? day = null) => GetDay(day)?.Game;

    public ScreenLimit? GetTodaysScreenTimeLimit(DayOfWeek? day = null) => GetDay(day)?.Screentime;

    private UsageLimitByDay? GetDay(DayOfWeek? day)
    {
        // Days are matched by name, ignoring case, as the API writes them ("Monday" or "monday").
        var name = (day ?? DateTime.Now.DayOfWeek).ToString();
        return UsageLimitByDay?.FirstOrDefault(limit => string.Equals(limit.Day, name, StringComparison.OrdinalIgnoreCase));
    }
}

public class UsageLimitByDay
{
    public string Day { get; set; } = string.Empty;
    public GameLimit Game { get; set; }
    public ScreenLimit Screentime { get; set; }
}

public class GameLimit
{
    public TimeSpan TimeLimit { get; set; }
    public TimeRange TimeRange { get; set; }
}

public class ScreenLimit
{
    public TimeSpan TimeLimit { get; set; }
    public TimeRange TimeRange { get; set; }
}

/// <summary>
/// Allowed hours as "HH:mm" strings; StartTime and EndTime parse them, an unreadable value giving
/// the whole day.
/// </summary>
public class TimeRange
{
    public string Start { get; set; } = "00:00";
    public string End { get; set; } = "23:59";

    public TimeOnly StartTime => TimeOnly.TryParse(Start, out var start) ? start : TimeOnly.MinValue;
    public TimeOnly EndTime => TimeOnly.TryParse(End, out var end) ? end : new TimeOnly(23, 59);
}
