using System;
using System.Collections.Generic;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Canonical UTC time zone identifier and the aliases that are treated as UTC.
/// </summary>
public static class TimeZoneIds
{
    public const string Utc = "UTC";

    /// <summary>
    /// Matching ignores case, so "utc", "gmt" and "z" all count as UTC.
    /// </summary>
    private static readonly HashSet<string> UtcAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        "UTC",
        "Etc/UTC",
        "Etc/GMT",
        "GMT",
        "Z",
    };

    /// <summary>
    /// Blank or whitespace input is never an alias; surrounding spaces are trimmed before the
    /// lookup.
    /// </summary>
    public static bool IsUtcAlias(string timeZoneId)
        => !string.IsNullOrWhiteSpace(timeZoneId) && UtcAliases.Contains(timeZoneId.Trim());
}
