/*
 * Builds the user-facing text for a paused time bank: badge, child banner, toast and a plain
 * description. Each text method takes a lookup delegate for localized templates and falls back to
 * built-in English when the lookup gives null or blank text. Dated variants format the pause's end
 * date as "ddd d MMM" and insert it into the template. ResourceLookup is the usual lookup and
 * caches the strings it finds, and ResolvedCulture picks the date culture from a resource key,
 * remembering it only for that lookup.
 */
using System.Collections.Concurrent;
using System.Globalization;

namespace AlriTra.Helpers;

/// <summary>
/// Display text for Time Bank pauses. Localized UI copy (<c>.resw</c>); dates use
/// the banner month/day format with culture <c>TimeBankPause_DateCulture</c>.
/// </summary>
public static class TimeBankPauseText
{
    private const string DateFormat = "ddd d MMM";
    private const string DateCultureKey = "TimeBankPause_DateCulture";

    // Last-resort culture when the resources supply none or an unknown one.
    private static readonly CultureInfo FallbackCulture = CultureInfo.GetCultureInfo("en-US");

    /// <summary>
    /// Holds only non-blank values. Misses and failures are not stored, so they are looked up again
    /// on every call.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> ResourceCache =
        new(StringComparer.Ordinal);

    /// <summary>
    /// Culture resolved through ResourceLookup; other lookups never read or set it.
    /// </summary>
    private static CultureInfo? _resourceCulture;

    /// <summary>
    /// Plain description for accessibility and non-visual surfaces.
    /// When <paramref name="pausedThroughDate"/> is null, the pause has no end date.
    /// </summary>
    public static string Describe(DateOnly? pausedThroughDate, CultureInfo? culture = null)
    {
        // Uses no lookup: the text is fixed English, and the date uses the given culture or the
        // current one.
        if (pausedThroughDate is not { } through)
        {
            return "Time Bank paused until resumed";
        }

        return "Time Bank paused through " + through.ToString(DateFormat, culture ?? CultureInfo.CurrentCulture);
    }

    public static bool IsStillActive(bool paused, DateOnly? pausedThroughDate, DateOnly today)
    {
        if (!paused)
        {
            return false;
        }

        // The end date is inclusive. A pause through 5 March stays active on 5 March and ends on 6
        // March; with no end date it stays active while paused.
        return pausedThroughDate is not { } through || today <= through;
    }

    public static string BadgeText(
        bool paused,
        DateOnly? pausedThroughDate,
        Func<string, string?> lookup,
        CultureInfo culture)
    {
        if (!paused)
        {
            return string.Empty;
        }

        if (pausedThroughDate is not { } through)
        {
            return Localized(lookup, "TimeBankPausedBadge", "Paused");
        }

        return Format(lookup, "TimeBankPausedBadgeThrough", "Paused through {0}", through, culture);
    }

    public static string ChildBannerTitle(
        DateOnly? pausedThroughDate,
        Func<string, string?> lookup,
        CultureInfo culture)
    {
        if (pausedThroughDate is not { } through)
        {
            return Localized(
                lookup,
                "ChildTimeBankPausedTitleIndefinitely",
                "Your Time Bank is paused until a parent resumes it");
        }

        return Format(
            lookup,
            "ChildTimeBankPausedTitleThrough",
            "Your Time Bank is paused through {0}",
            through,
            culture);
    }

    public static string ChildBannerMessage(Func<string, string?> lookup) =>
        Localized(
            lookup,
            "ChildTimeBankPausedMessage",
            "Saved minutes are kept and you can still earn more. Your regular limits apply for now.");

    public static string ToastTitle(Func<string, string?> lookup) =>
        Localized(lookup, "TimeBankPausedToastTitle", "Time Bank paused");

    public static string ToastMessage(DateOnly? pausedThroughDate, Func<string, string?> lookup, CultureInfo culture)
    {
        if (pausedThroughDate is not { } through)
        {
            return Localized(
                lookup,
                "TimeBankPausedToastIndefinitely",
                "A parent paused your Time Bank until they resume it. Saved minutes are kept.");
        }

        return Format(
            lookup,
            "TimeBankPausedToastThrough",
            "A parent paused your Time Bank through {0}. Saved minutes are kept.",
            through,
            culture);
    }

    public static string ToastDismissText(Func<string, string?> lookup) =>
        Localized(lookup, "TimeBankPausedToastDismiss", "Dismiss");

    public static string ToastViewTimeBankText(Func<string, string?> lookup) =>
        Localized(lookup, "TimeBankPausedToastViewTimeBank", "View my time bank");

    /// <summary>WinUI resource lookup for XAML + shared copy (cached after first hit).</summary>
    public static string? ResourceLookup(string resourceKey)
    {
        if (ResourceCache.TryGetValue(resourceKey, out var cached))
        {
            return cached;
        }

        try
        {
            var value = resourceKey.GetLocalized();
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            ResourceCache.TryAdd(resourceKey, value);
            return value;
        }
        catch
        {
            return null;
        }
    }

    public static CultureInfo ResolvedCulture(Func<string, string?> lookup)
    {
        // Delegate equality compares target and method, so any delegate made from ResourceLookup
        // matches. A lambda wrapping it does not, and bypasses the cache.
        var useResourceCache = lookup.Equals((Func<string, string?>)ResourceLookup);
        if (useResourceCache && _resourceCulture is not null)
        {
            return _resourceCulture;
        }

        var raw = lookup(DateCultureKey);
        if (string.IsNullOrWhiteSpace(raw))
        {
            return FallbackCulture;
        }

        try
        {
            // A name that GetCultureInfo rejects falls back to en-US and is not cached, so it is
            // tried again on the next call.
            var culture = CultureInfo.GetCultureInfo(raw.Trim());
            if (useResourceCache)
            {
                _resourceCulture = culture;
            }

            return culture;
        }
        catch (CultureNotFoundException)
        {
            return FallbackCulture;
        }
    }

    private static string Localized(Func<string, string?> lookup, string key, string fallback)
    {
        var value = lookup(key);
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }

    private static string Format(
        Func<string, string?> lookup,
        string key,
        string fallback,
        DateOnly date,
        CultureInfo culture)
    {
        // Drops trailing periods, such as one ending an abbreviated month name, before the date is
        // placed into the template.
        var formatted = date.ToString(DateFormat, culture)
            .TrimEnd('.');

        try
        {
            // A localized template with a malformed placeholder throws FormatException, and the
            // English fallback is used instead. A template with no {0} does not throw and simply
            // leaves out the date.
            return string.Format(culture, Localized(lookup, key, fallback), formatted);
        }
        catch (FormatException)
        {
            return string.Format(culture, fallback, formatted);
        }
    }
}
