/*
 * Supplies a fixed list of break presets with default times and finds one by key or title,
 * ignoring case and returning null when nothing matches.
 */
using System.Linq;

namespace AlriTra.Models;

public static class ScheduledBreakPresets
{
    public static IReadOnlyList<BreakPreset> All { get; } =
    [
        new("Lunch", "Lunch", "Lunch break", "12:00", "13:00"),
        new("Dinner", "Dinner", "Dinner break", "18:00", "19:00"),
        new("Homework", "Homework", "Homework time", "16:00", "17:00"),
        new("Bedtime", "Bedtime", "Bedtime", "21:00", "22:00"),
        new("Other", "Other", "Custom break", "12:00", "13:00"),
    ];

    public static BreakPreset? FindByKey(string key) =>
        All.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));

    public static BreakPreset? FindByTitle(string? title)
    {
        // Null, empty or whitespace titles return null early; other titles are trimmed first, so "
        // lunch break " finds the Lunch preset.
        if (string.IsNullOrWhiteSpace(title)) return null;
        var t = title.Trim();
        return All.FirstOrDefault(p => string.Equals(p.Title, t, StringComparison.OrdinalIgnoreCase));
    }

    public sealed record BreakPreset(string Key, string DisplayName, string Title, string Start, string End);
}
