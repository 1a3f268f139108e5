namespace AlriTra.Core.Services.Classification;

/// <summary>
/// Names too short or too common to prove a game on their own: a window titled "Chess" or
/// "Settings" is often no game, so such a match only counts as weak evidence.
/// </summary>
public static class WeakGameNamePolicy
{
    private const int MinStrongNameLength = 4;

    /// <summary>Everyday words that are also names of games or of game windows.</summary>
    private static readonly HashSet<string> CommonWordNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Game",
        "Games",
        "Play",
        "Home",
        "Settings",
        "Launcher",
        "Chess",
        "Solitaire",
        "Control",
        "Inside",
        "Journey",
        "Portal",
        "Rust"
    };

    /// <summary>
    /// True for a blank name, a name shorter than four characters, or a common word.
    /// </summary>
    public static bool IsWeakName(string? name)
    {
        var trimmed = name?.Trim() ?? string.Empty;
        return trimmed.Length < MinStrongNameLength || CommonWordNames.Contains(trimmed);
    }
}
