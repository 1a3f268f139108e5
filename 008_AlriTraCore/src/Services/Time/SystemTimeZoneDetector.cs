/*
 * Reports the local time zone as raw id, canonical id and a display name that the preset catalog
 * formats from the canonical id. The canonical id comes from a Windows-to-IANA conversion using
 * the current region, else from the normalizer, else the literal UTC.
 */
using AlriTra.Core.Helpers.Time;
using System;
using System.Globalization;

namespace AlriTra.Core.Services.Time;

public sealed record DetectedTimeZone(string RawId, string CanonicalId, string DisplayName);

public sealed class SystemTimeZoneDetector : ISystemTimeZoneDetector
{
    public DetectedTimeZone Detect()
    {
        var info = TimeZoneInfo.Local;
        var canonicalId = ResolveCanonicalId(info.Id);
        var displayName = TimeZonePresetCatalog.FormatDisplay(canonicalId);

        return new DetectedTimeZone(info.Id, canonicalId, displayName);
    }

    private string ResolveCanonicalId(string localId)
    {
        var region = TryGetRegion();

        // No region, or a failed or blank conversion, falls through to the normalizer, whose
        // result is used only if it is not blank.
        if (!string.IsNullOrWhiteSpace(region) &&
            TimeZoneInfo.TryConvertWindowsIdToIanaId(localId, region, out var ianaId) &&
            !string.IsNullOrWhiteSpace(ianaId))
        {
            return ianaId;
        }

        _normalizer.TryNormalize(localId, out var normalizedId, out _);
        if (!string.IsNullOrWhiteSpace(normalizedId))
        {
            return normalizedId;
        }

        return "UTC";
    }

    private readonly TimeZoneIdNormalizer _normalizer = new();

    private static string? TryGetRegion()
    {
        try
        {
            // A blank or IV region name, or any exception while reading the region, yields null,
            // which skips the conversion step.
            var region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            if (string.IsNullOrWhiteSpace(region) ||
                string.Equals(region, "IV", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return region;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
