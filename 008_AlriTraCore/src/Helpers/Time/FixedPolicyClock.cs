/*
 * Implements IPolicyClock by treating UTC as the local zone, so days, weekdays and times of day
 * are read straight from the instant with no conversion. The current time comes from a fixed value
 * or a supplied function.
 */
using System;

namespace AlriTra.Core.Helpers.Time;

public sealed class FixedPolicyClock : IPolicyClock
{
    private readonly Func<DateTime> _utcNowProvider;

    public FixedPolicyClock(DateTime fixedUtcNow)
        : this(() => fixedUtcNow) { }

    public FixedPolicyClock(Func<DateTime> utcNowProvider)
    {
        _utcNowProvider = utcNowProvider ?? throw new ArgumentNullException(nameof(utcNowProvider));
    }

    public DateTime UtcNow => DateTime.SpecifyKind(_utcNowProvider(), DateTimeKind.Utc);

    public DateOnly GetDay(DateTime utcInstant) => DateOnly.FromDateTime(utcInstant);

    public DayOfWeek GetDayOfWeek(DateTime utcInstant) => utcInstant.DayOfWeek;

    public TimeOnly GetTimeOfDay(DateTime utcInstant) => TimeOnly.FromDateTime(utcInstant);

    public DateTime GetStartOfDay(DateOnly day) => day.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc);

    /// <summary>
    /// The resolution argument has no effect, since UTC has no ambiguous or skipped local times.
    /// </summary>
    public DateTime GetUtcInstant(DateOnly day, TimeOnly localTime, AmbiguousTimeResolution resolution = AmbiguousTimeResolution.Earliest)
        => day.ToDateTime(localTime, DateTimeKind.Utc);
}
