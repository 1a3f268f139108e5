using System.Globalization;

namespace AlriTra.Helpers;

/// <summary>
/// Formats cloud timestamps (UTC instants) for the local user. Use only for display and
/// accessibility strings.
/// </summary>
public static class UtcDateTimeDisplay
{
    public static DateTime ToLocal(DateTime value)
    {
        // An Unspecified kind is assumed to be UTC, as with cloud timestamps; Local values are
        // left unchanged.
        return value.Kind switch
        {
            DateTimeKind.Utc => value.ToLocalTime(),
            DateTimeKind.Local => value,
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime(),
        };
    }

    public static string Format(DateTime? value, string format = "g")
    {
        if (value is not { } instant)
        {
            return string.Empty;
        }

        return ToLocal(instant).ToString(format, CultureInfo.CurrentCulture);
    }
}
