/*
 * Maps a time zone id to one canonical form, preferring IANA names. Blank input and UTC aliases
 * become "UTC", Windows ids are converted, and other ids are checked against the system time zone
 * database. On failure it returns false with a message, and NormalizeOrThrow raises that message
 * as an ArgumentException.
 */
using System;

namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Normalizes Windows and IANA time zone IDs to a canonical IANA form for API and policy alignment.
/// </summary>
public sealed class TimeZoneIdNormalizer : ITimeZoneIdNormalizer
{
    public bool TryNormalize(string input, out string canonicalId, out string error)
    {
        error = null;

        if (string.IsNullOrWhiteSpace(input))
        {
            canonicalId = TimeZoneIds.Utc;
            return true;
        }

        var trimmed = input.Trim();
        if (TimeZoneIds.IsUtcAlias(trimmed))
        {
            canonicalId = TimeZoneIds.Utc;
            return true;
        }

        // Windows ids such as "Pacific Standard Time" convert straight to their IANA name, here
        // "America/Los_Angeles".
        if (TimeZoneInfo.TryConvertWindowsIdToIanaId(trimmed, out var ianaFromWindows))
        {
            canonicalId = ianaFromWindows;
            return true;
        }

        try
        {
            var system = TimeZoneInfo.FindSystemTimeZoneById(trimmed);
            if (TimeZoneInfo.TryConvertWindowsIdToIanaId(system.Id, out var iana))
            {
                canonicalId = iana;
                return true;
            }

            // The zone exists but has no Windows-to-IANA mapping. Input containing '/' is kept as
            // typed; otherwise the system's own id is used.
            canonicalId = trimmed.Contains('/') ? trimmed : system.Id;
            return true;
        }
        catch (TimeZoneNotFoundException)
        {
            // canonicalId is still set to UTC on failure, so it holds a usable value alongside the
            // error.
            canonicalId = TimeZoneIds.Utc;
            error = $"Unknown time zone: '{trimmed}'.";
            return false;
        }
        catch (InvalidTimeZoneException)
        {
            canonicalId = TimeZoneIds.Utc;
            error = $"Invalid time zone: '{trimmed}'.";
            return false;
        }
    }

    public string NormalizeOrThrow(string input)
    {
        if (!TryNormalize(input, out var canonicalId, out var error))
            throw new ArgumentException(error);

        return canonicalId;
    }
}
