/*
 * Converts between UTC instants and calendar days and times in one system time zone. Reads go
 * through ToLocal, which first forces the instant to UTC kind. Writes build an unspecified-kind
 * local time and move past any daylight-saving gap. They then pick an offset for ambiguous times
 * before converting to UTC.
 */
namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Time-zone-specific clock for a family's configured IANA zone.
/// Uses .NET 6+ TimeZoneInfo, which supports Linux/container IANA ids directly.
/// </summary>
public sealed class ZonedPolicyClock : IPolicyClock
{
    private readonly TimeZoneInfo _zone;
    private readonly Func<DateTime> _utcNowProvider;

    public ZonedPolicyClock(string timeZoneId, Func<DateTime>? utcNowProvider = null)
    {
        // UTC aliases are refused here, so callers must route them to another clock.
        if (TimeZoneIds.IsUtcAlias(timeZoneId))
        {
            throw new ArgumentException(
                "Use SystemPolicyClock for UTC policy.",
                nameof(timeZoneId));
        }

        // Throws if the id is not a system time zone.
        _zone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        _utcNowProvider = utcNowProvider ?? (() => DateTime.UtcNow);
    }

    public DateTime UtcNow => EnsureUtc(_utcNowProvider());

    public DateOnly GetDay(DateTime utcInstant) =>
        DateOnly.FromDateTime(ToLocal(utcInstant));

    public DayOfWeek GetDayOfWeek(DateTime utcInstant) =>
        ToLocal(utcInstant).DayOfWeek;

    public TimeOnly GetTimeOfDay(DateTime utcInstant) =>
        TimeOnly.FromDateTime(ToLocal(utcInstant));

    public DateTime GetStartOfDay(DateOnly day) =>
        GetUtcInstant(day, TimeOnly.MinValue);

    public DateTime GetUtcInstant(
        DateOnly day,
        TimeOnly localTime,
        AmbiguousTimeResolution resolution = AmbiguousTimeResolution.Earliest)
    {
        // Unspecified kind makes the zone checks below read this value as local time in _zone.
        var localUnspecified = day.ToDateTime(localTime, DateTimeKind.Unspecified);

        if (!_zone.IsInvalidTime(localUnspecified))
        {
            return ConvertLocalToUtc(localUnspecified, resolution);
        }

        // Spring-forward gap: policy windows sensibly snap forward to the
        // first minute of the nonexistent range.
        for (var candidate = localUnspecified.AddMinutes(1);
             candidate.Date == localUnspecified.Date;
             candidate = candidate.AddMinutes(1))
        {
            // Example: 02:30 in a zone that jumps from 02:00 to 03:00 steps minute by minute to
            // 03:00. The scan stops at the end of the same date and then falls through to the
            // throw.
            if (!_zone.IsInvalidTime(candidate))
            {
                return ConvertLocalToUtc(candidate, resolution);
            }
        }

        throw new InvalidOperationException(
            $"Could not resolve a valid local time for {day:yyyy-MM-dd} {localTime:HH:mm} in '{_zone.Id}'.");
    }

    private DateTime ToLocal(DateTime utcInstant)
        => TimeZoneInfo.ConvertTimeFromUtc(EnsureUtc(utcInstant), _zone);

    private DateTime ConvertLocalToUtc(DateTime localUnspecified, AmbiguousTimeResolution resolution)
    {
        if (_zone.IsAmbiguousTime(localUnspecified))
        {
            var offsets = _zone.GetAmbiguousTimeOffsets(localUnspecified);
            // Earliest takes the larger offset because it yields the earlier UTC instant: local
            // 01:30 at -04:00 is 05:30 UTC, while at -05:00 it is 06:30 UTC.
            var selectedOffset = resolution == AmbiguousTimeResolution.Earliest
                ? offsets.Max()
                : offsets.Min();

            return new DateTimeOffset(localUnspecified, selectedOffset).UtcDateTime;
        }

        return TimeZoneInfo.ConvertTimeToUtc(localUnspecified, _zone);
    }

    /// <summary>
    /// Unspecified values are assumed to already be UTC; Local values are converted.
    /// </summary>
    private static DateTime EnsureUtc(DateTime value) =>
        value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
        };
}
