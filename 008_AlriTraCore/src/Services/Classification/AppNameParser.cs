namespace AlriTra.Core.Services.Classification;

/// <summary>
/// Turns a window title and process name into the names the classifier matches against.
/// </summary>
public static class AppNameParser
{
    /// <summary>
    /// Separators between the parts of a composed title, e.g. "Inbox - Mail" or
    /// "Hearthstone | Battle.net". A colon is not one, because it is part of many game names.
    /// </summary>
    private static readonly string[] TitleSeparators = [" - ", " – ", " — ", " | "];

    /// <summary>
    /// The trimmed title first, then each of its separated parts, without case-insensitive
    /// duplicates. Without a title the only candidate is the process name, and with neither the
    /// list is empty.
    /// </summary>
    public static IReadOnlyList<string> ExtractMatchCandidates(string? windowTitle, string? processName)
    {
        var title = windowTitle?.Trim() ?? string.Empty;
        if (title.Length == 0)
        {
            var processCandidate = GetShareableProcessName(processName);
            return processCandidate is null ? [] : [processCandidate];
        }

        var candidates = new List<string> { title };
        foreach (var segment in title.Split(
                     TitleSeparators,
                     StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (!candidates.Contains(segment, StringComparer.OrdinalIgnoreCase))
            {
                candidates.Add(segment);
            }
        }

        return candidates;
    }

    /// <summary>
    /// The trimmed title, or the process name without ".exe" when the title is blank. The result
    /// never depends on the process name when a title is present, so title-only and full lookups
    /// key the same entry.
    /// </summary>
    public static string GetDisplayName(string? windowTitle, string? processName)
    {
        var title = windowTitle?.Trim() ?? string.Empty;
        return title.Length > 0 ? title : GetShareableProcessName(processName) ?? string.Empty;
    }

    /// <summary>
    /// The bare executable name, without folder or ".exe", or null when there is none.
    /// </summary>
    public static string? GetShareableProcessName(string? processName)
    {
        if (string.IsNullOrWhiteSpace(processName))
        {
            return null;
        }

        var name = StripExecutableExtension(Path.GetFileName(processName.Trim()));
        return name.Length > 0 ? name : null;
    }

    /// <summary>
    /// True when the title is composed of several separated parts, such as a document name and an
    /// application name.
    /// </summary>
    public static bool IsMultiSegmentTitle(string? title) =>
        !string.IsNullOrWhiteSpace(title) &&
        TitleSeparators.Any(separator => title.Contains(separator, StringComparison.Ordinal));

    /// <summary>
    /// Trims and removes a trailing ".exe" only; other dots stay, so "AlriTra.Tray" is kept whole.
    /// </summary>
    internal static string StripExecutableExtension(string? name)
    {
        var trimmed = name?.Trim() ?? string.Empty;
        return trimmed.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
            ? trimmed[..^4].TrimEnd()
            : trimmed;
    }
}
