namespace AlriTra.Styles;

/// <summary>
/// Segoe Fluent Icons / Segoe MDL2 Assets glyph code points, named by meaning so call
/// sites read as <c>GlyphsIcons.ConsoleController</c> instead of a bare <c>"\uE7FC"</c>.
/// Both fonts share these code points, so the same constants work for
/// <c>FontFamily="Segoe Fluent Icons"</c> and <c>BitmapIcon.ShowAsMonochrome="True"</c>.
/// </summary>
public static class GlyphsIcons
{

    /// <summary>
    /// These values must stay valid Segoe Fluent Icons code points; an unknown code point renders
    /// as an empty box.
    /// </summary>
    public const string ConsoleController = "\uE7FC";
    public const string OtherUser = "\uE7EE";
    public const string Shield = "\uEA18";
    /// <summary>
    /// Same code point as ScheduledBreakGlyphs.Bedtime.
    /// </summary>
    public const string LockedLock = "\uE72E";
    public const string UnlockedLock = "\uE785";
    public const string Accept = "\uE8FB";
    public const string CheckCircle = "\uE930";
    public const string Stopwatch = "\uE916"; //Timer
    public const string Wallet = "\uE8C7";
    public const string Monitor = "\uE7F4";
    public const string Calendar = "\uE787";
    /// <summary>
    /// Same code point as ScheduledBreakGlyphs.Custom.
    /// </summary>
    public const string Add = "\uE710";     
    public const string Cancel = "\uE711";   
    public const string Setting = "\uE713";    
    public const string People = "\uE716";   
}
