namespace AlriTra.Models;

public enum ScheduledBreakRecurrence
{
    /// <summary>
    /// SpecificDays needs its own day selection; the other values imply a fixed day set.
    /// </summary>
    EveryDay,
    Weekdays,
    SpecificDays,
}

/// <summary>
/// None means no preset matches, for a custom day selection.
/// </summary>
public enum ScheduledBreakDayPreset
{
    None,
    EveryDay,
    Weekdays,
    Weekend,
}

/// <summary>
/// Segoe Fluent Icons glyphs for scheduled breaks. Kept in the model layer so both the
/// view (rendering a card) and the view model (mapping a shape to a glyph) agree without
/// the model depending on the UI type <c>FontIcon</c>.
/// </summary>
public static class ScheduledBreakGlyphs
{
    public const string Meal = "\uEC32";     // Coffee
    /// <summary>
    /// Bedtime shares code point E72E with GlyphsIcons.LockedLock.
    /// </summary>
    public const string Homework = "\uE82D";
    public const string Bedtime = "\uE72E";
    /// <summary>
    /// Same code point as GlyphsIcons.Add.
    /// </summary>
    public const string Custom = "\uE710";   // Add (plus)
}
