namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Family-policy clock that treats policy time as UTC: days, weekdays and
/// times of day are taken directly from the UTC instant.
/// </summary>
public sealed class SystemPolicyClock : IPolicyClock
{
    public DateTime UtcNow => DateTime.UtcNow;

    public DateOnly GetDay(DateTime utcInstant) =>
        DateOnly.FromDateTime(utcInstant);

    public DayOfWeek GetDayOfWeek(DateTime utcInstant) =>
        utcInstant.DayOfWeek;

    public TimeOnly GetTimeOfDay(DateTime utcInstant) =>
        TimeOnly.FromDateTime(utcInstant);

    public DateTime GetStartOfDay(DateOnly day) =>
        day.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc);

    /// <summary>
    /// The resolution argument is ignored because UTC has no gaps or repeated times.
    /// </summary>
    public DateTime GetUtcInstant(
        DateOnly day,
        TimeOnly localTime,
        AmbiguousTimeResolution resolution = AmbiguousTimeResolution.Earliest)
        => day.ToDateTime(localTime, DateTimeKind.Utc);
}
