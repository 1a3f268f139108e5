/*
 * Declares a clock that maps UTC instants to a policy-local day, weekday and time of day and back
 * again. It also declares a time zone id normalizer and the earliest-or-latest choice for
 * ambiguous local times.
 */
namespace AlriTra.Core.Helpers.Time;

public interface IPolicyClock
{
    DateTime UtcNow { get; }

    DateOnly GetDay(DateTime utcInstant);

    DayOfWeek GetDayOfWeek(DateTime utcInstant);

    TimeOnly GetTimeOfDay(DateTime utcInstant);

    DateTime GetStartOfDay(DateOnly day);

    DateTime GetUtcInstant(DateOnly day, TimeOnly localTime, AmbiguousTimeResolution resolution = AmbiguousTimeResolution.Earliest);
}

public interface ITimeZoneIdNormalizer
{
    bool TryNormalize(string? input, out string? canonicalId, out string? error);

    string NormalizeOrThrow(string input);
}

public enum AmbiguousTimeResolution
{
    Earliest,
    Latest
}
