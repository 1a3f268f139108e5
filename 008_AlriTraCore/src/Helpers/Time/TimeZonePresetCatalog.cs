/*
 * Holds a fixed list of time zone presets and turns zone ids into picker text and options. Find
 * matches an id after trimming it, ignoring case. FormatCity and FormatDisplay use a matching
 * preset's city and country, or else the last segment of the id. BuildOptions labels every preset,
 * plus any extra ids, with its current UTC offset and sorts them by that offset. All offset and
 * local-time lookups go through the system time zone database and fall back to UTC when an id is
 * unknown or invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Curated IANA time zones for common locations, with city-first labels for the settings picker.
/// </summary>
public static class TimeZonePresetCatalog
{
    /// <summary>
    /// The order here only groups entries, because BuildOptions re-sorts by offset. Each id must be
    /// found by the system time zone database, or its label shows plain "UTC" and its sort key is
    /// 0.
    /// </summary>
    public static IReadOnlyList<TimeZonePreset> All { get; } =
    [
        new TimeZonePreset("UTC", "UTC", "Worldwide", "UTC"),

        // Europe
        new TimeZonePreset("Europe/London", "London", "United Kingdom", "Europe"),
        new TimeZonePreset("Europe/Dublin", "Dublin", "Ireland", "Europe"),
        new TimeZonePreset("Europe/Lisbon", "Lisbon", "Portugal", "Europe"),
        new TimeZonePreset("Europe/Paris", "Paris", "France", "Europe"),
        new TimeZonePreset("Europe/Madrid", "Madrid", "Spain", "Europe"),
        new TimeZonePreset("Europe/Amsterdam", "Amsterdam", "Netherlands", "Europe"),
        new TimeZonePreset("Europe/Brussels", "Brussels", "Belgium", "Europe"),
        new TimeZonePreset("Europe/Berlin", "Berlin", "Germany", "Europe"),
        new TimeZonePreset("Europe/Stockholm", "Stockholm", "Sweden", "Europe"),
        new TimeZonePreset("Europe/Oslo", "Oslo", "Norway", "Europe"),
        new TimeZonePreset("Europe/Copenhagen", "Copenhagen", "Denmark", "Europe"),
        new TimeZonePreset("Europe/Helsinki", "Helsinki", "Finland", "Europe"),
        new TimeZonePreset("Europe/Rome", "Rome", "Italy", "Europe"),
        new TimeZonePreset("Europe/Vienna", "Vienna", "Austria", "Europe"),
        new TimeZonePreset("Europe/Zurich", "Zurich", "Switzerland", "Europe"),
        new TimeZonePreset("Europe/Warsaw", "Warsaw", "Poland", "Europe"),
        new TimeZonePreset("Europe/Prague", "Prague", "Czechia", "Europe"),
        new TimeZonePreset("Europe/Budapest", "Budapest", "Hungary", "Europe"),
        new TimeZonePreset("Europe/Athens", "Athens", "Greece", "Europe"),
        new TimeZonePreset("Europe/Bucharest", "Bucharest", "Romania", "Europe"),
        new TimeZonePreset("Europe/Sofia", "Sofia", "Bulgaria", "Europe"),
        new TimeZonePreset("Europe/Kyiv", "Kyiv", "Ukraine", "Europe"),
        new TimeZonePreset("Europe/Istanbul", "Istanbul", "Turkey", "Europe"),
        new TimeZonePreset("Europe/Moscow", "Moscow", "Russia", "Europe"),

        // Americas
        new TimeZonePreset("America/New_York", "New York", "United States", "Americas"),
        new TimeZonePreset("America/Toronto", "Toronto", "Canada", "Americas"),
        new TimeZonePreset("America/Chicago", "Chicago", "United States", "Americas"),
        new TimeZonePreset("America/Mexico_City", "Mexico City", "Mexico", "Americas"),
        new TimeZonePreset("America/Denver", "Denver", "United States", "Americas"),
        new TimeZonePreset("America/Phoenix", "Phoenix", "United States", "Americas"),
        new TimeZonePreset("America/Edmonton", "Edmonton", "Canada", "Americas"),
        new TimeZonePreset("America/Los_Angeles", "Los Angeles", "United States", "Americas"),
        new TimeZonePreset("America/Vancouver", "Vancouver", "Canada", "Americas"),
        new TimeZonePreset("America/Anchorage", "Anchorage", "United States", "Americas"),
        new TimeZonePreset("Pacific/Honolulu", "Honolulu", "United States", "Americas"),
        new TimeZonePreset("America/Sao_Paulo", "São Paulo", "Brazil", "Americas"),
        new TimeZonePreset("America/Argentina/Buenos_Aires", "Buenos Aires", "Argentina", "Americas"),
        new TimeZonePreset("America/Santiago", "Santiago", "Chile", "Americas"),
        new TimeZonePreset("America/Bogota", "Bogotá", "Colombia", "Americas"),
        new TimeZonePreset("America/Lima", "Lima", "Peru", "Americas"),

        // Asia
        new TimeZonePreset("Asia/Dubai", "Dubai", "United Arab Emirates", "Asia"),
        new TimeZonePreset("Asia/Jerusalem", "Jerusalem", "Israel", "Asia"),
        new TimeZonePreset("Asia/Riyadh", "Riyadh", "Saudi Arabia", "Asia"),
        new TimeZonePreset("Asia/Karachi", "Karachi", "Pakistan", "Asia"),
        new TimeZonePreset("Asia/Kolkata", "Kolkata", "India", "Asia"),
        new TimeZonePreset("Asia/Dhaka", "Dhaka", "Bangladesh", "Asia"),
        new TimeZonePreset("Asia/Bangkok", "Bangkok", "Thailand", "Asia"),
        new TimeZonePreset("Asia/Jakarta", "Jakarta", "Indonesia", "Asia"),
        new TimeZonePreset("Asia/Singapore", "Singapore", "Singapore", "Asia"),
        new TimeZonePreset("Asia/Hong_Kong", "Hong Kong", "Hong Kong", "Asia"),
        new TimeZonePreset("Asia/Shanghai", "Shanghai", "China", "Asia"),
        new TimeZonePreset("Asia/Taipei", "Taipei", "Taiwan", "Asia"),
        new TimeZonePreset("Asia/Tokyo", "Tokyo", "Japan", "Asia"),
        new TimeZonePreset("Asia/Seoul", "Seoul", "South Korea", "Asia"),
        new TimeZonePreset("Asia/Manila", "Manila", "Philippines", "Asia"),

        // Pacific
        new TimeZonePreset("Australia/Perth", "Perth", "Australia", "Pacific"),
        new TimeZonePreset("Australia/Adelaide", "Adelaide", "Australia", "Pacific"),
        new TimeZonePreset("Australia/Darwin", "Darwin", "Australia", "Pacific"),
        new TimeZonePreset("Australia/Brisbane", "Brisbane", "Australia", "Pacific"),
        new TimeZonePreset("Australia/Sydney", "Sydney", "Australia", "Pacific"),
        new TimeZonePreset("Pacific/Auckland", "Auckland", "New Zealand", "Pacific"),
    ];

    /// <summary>
    /// Returns null for blank input or an id with no preset. Only the input is trimmed, and the
    /// comparison ignores case, so "europe/paris " matches the Europe/Paris preset.
    /// </summary>
    public static TimeZonePreset Find(string timeZoneId)
    {
        if (string.IsNullOrWhiteSpace(timeZoneId))
            return null;

        return All.FirstOrDefault(preset => string.Equals(preset.Id, timeZoneId.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>City name for the current value in the picker (preset match, else derived from IANA id).</summary>
    public static string FormatCity(string timeZoneId)
    {
        // Blank input is read as UTC. Without a preset, the city is the last segment of the id
        // with underscores turned into spaces, so "America/Port_of_Spain" gives "Port of Spain".
        var normalized = string.IsNullOrWhiteSpace(timeZoneId) ? "UTC" : timeZoneId.Trim();
        return Find(normalized)?.City ?? CityFromId(normalized);
    }

    /// <summary>Primary line for a time zone (city first). Falls back to the zone name for unknown IDs.</summary>
    public static string FormatDisplay(string timeZoneId)
    {
        var normalized = string.IsNullOrWhiteSpace(timeZoneId) ? "UTC" : timeZoneId.Trim();
        // The offset is worked out before the preset lookup, so every line gets a prefix. Unknown
        // ids get the bare "(UTC)" prefix. Because the offset is taken at the current moment,
        // Paris can read "(UTC+01:00) Paris, France" or "(UTC+02:00) Paris, France" depending on
        // the date.
        var offsetPrefix = FormatUtcOffset(normalized);
        var preset = Find(normalized);
        if (preset is not null)
            return preset.Id == "UTC" ? $"({offsetPrefix}) UTC" : $"({offsetPrefix}) {preset.City}, {preset.Country}";

        return $"({offsetPrefix}) {CityFromId(normalized)}";
    }

    /// <summary>
    /// Adds ids that are not in the catalog to the preset options. Blank ids and ids already
    /// present (ignoring case) are skipped, and each added id gets region "Other" and a
    /// FormatDisplay label.
    /// </summary>
    public static List<TimeZonePresetOption> BuildOptions(params string[] extraIds)
    {
        var options = All.Select(ToOption).ToList();
        foreach (var extra in extraIds)
        {
            if (string.IsNullOrWhiteSpace(extra))
                continue;

            var trimmed = extra.Trim();
            // The check runs against options added so far, so the same extra id passed twice is
            // added only once.
            if (options.Any(option => string.Equals(option.Id, trimmed, StringComparison.OrdinalIgnoreCase)))
                continue;

            options.Add(
                new TimeZonePresetOption
                {
                    Id = trimmed,
                    DisplayName = FormatDisplay(trimmed),
                    Region = "Other",
                });
        }

        // Options are ordered by the offset in effect right now, then by display text. The order
        // can therefore shift across daylight-saving changes: while London is UTC+00:00 and Paris
        // UTC+01:00, London sorts first. Region plays no part in the order.
        return options
            .OrderBy(option => OffsetMinutes(option.Id))
            .ThenBy(option => option.DisplayName, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Uses the same trimmed, case-insensitive id match as Find, but over the caller's option list,
    /// such as one from BuildOptions. Returns null when the id is blank or absent.
    /// </summary>
    public static TimeZonePresetOption FindOption(IEnumerable<TimeZonePresetOption> options, string timeZoneId)
    {
        if (string.IsNullOrWhiteSpace(timeZoneId))
            return null;

        return options.FirstOrDefault(option => string.Equals(option.Id, timeZoneId.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    private static TimeZonePresetOption ToOption(TimeZonePreset preset)
        => new()
        {
            Id = preset.Id,
            DisplayName = FormatDisplay(preset.Id),
            Region = preset.Region,
        };

    /// <summary>
    /// Returns the zone's wall-clock time in 24-hour "HH:mm" form. For example, 12:30 UTC in a zone
    /// at UTC+02:00 gives "14:30".
    /// </summary>
    public static string FormatLocalTime(string timeZoneId, DateTime utcNow)
    {
        var normalized = string.IsNullOrWhiteSpace(timeZoneId) ? "UTC" : timeZoneId.Trim();
        // Local and Unspecified values are turned to UTC first, with Unspecified treated as local
        // time by ToUniversalTime. This keeps ConvertTimeFromUtc, which rejects Local values, from
        // throwing.
        var utc = utcNow.Kind == DateTimeKind.Utc ? utcNow : utcNow.ToUniversalTime();

        try
        {
            // UTC aliases such as "Z" or "Etc/GMT" map straight to TimeZoneInfo.Utc instead of
            // being looked up by name.
            var zone = TimeZoneIds.IsUtcAlias(normalized)
                ? TimeZoneInfo.Utc
                : TimeZoneInfo.FindSystemTimeZoneById(normalized);
            var local = TimeZoneInfo.ConvertTimeFromUtc(utc, zone);
            return local.ToString("HH:mm");
        }
        catch (TimeZoneNotFoundException)
        {
            // An unknown or invalid id shows the UTC time instead of failing.
            return utc.ToString("HH:mm");
        }
        catch (InvalidTimeZoneException)
        {
            return utc.ToString("HH:mm");
        }
    }

    /// <summary>
    /// Formats the zone's current offset as "UTC+hh:mm". The sign is taken first and the digits
    /// come from the absolute value, so an offset of −03:30 becomes "UTC-03:30".
    /// </summary>
    private static string FormatUtcOffset(string timeZoneId)
    {
        try
        {
            var zone = TimeZoneIds.IsUtcAlias(timeZoneId)
                ? TimeZoneInfo.Utc
                : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            // The offset is taken at this moment, so zones with daylight saving show their summer
            // or winter offset depending on when this runs.
            var offset = zone.GetUtcOffset(DateTime.UtcNow);
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            var absolute = offset.Duration();
            return $"UTC{sign}{absolute.Hours:00}:{absolute.Minutes:00}";
        }
        catch (TimeZoneNotFoundException)
        {
            // An unresolvable id gets the bare "UTC" label, with no offset digits.
            return "UTC";
        }
        catch (InvalidTimeZoneException)
        {
            return "UTC";
        }
    }

    /// <summary>
    /// Sort key for BuildOptions: the current offset in minutes, such as 330 for UTC+05:30.
    /// Unresolvable ids get 0 and sort among the UTC+00:00 zones.
    /// </summary>
    private static int OffsetMinutes(string timeZoneId)
    {
        try
        {
            var zone = TimeZoneIds.IsUtcAlias(timeZoneId)
                ? TimeZoneInfo.Utc
                : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            var offset = zone.GetUtcOffset(DateTime.UtcNow);
            return (int)offset.TotalMinutes;
        }
        catch (TimeZoneNotFoundException)
        {
            return 0;
        }
        catch (InvalidTimeZoneException)
        {
            return 0;
        }
    }

    /// <summary>
    /// Takes the text after the last '/' (or the whole id if there is none) and turns underscores
    /// into spaces, so "America/Argentina/Buenos_Aires" gives "Buenos Aires".
    /// </summary>
    private static string CityFromId(string timeZoneId)
    {
        var slash = timeZoneId.LastIndexOf('/');
        var segment = slash >= 0 ? timeZoneId[(slash + 1)..] : timeZoneId;
        return segment.Replace('_', ' ');
    }
}
