namespace AlriTra.Models;

/// <summary>
/// One rung of the Rewards page's level ladder: the bar's height, track, number, and its state — current,
/// past or future. Plain data.
/// </summary>
public sealed class LevelRung
{
    /// <summary>All rung tracks share the height of the bar for <paramref name="topLevel"/>.</summary>
    public LevelRung(int level, int currentLevel, int topLevel)
    {
        Level = level;
        // Every rung uses the top level's height for its track, so all tracks line up. For a top
        // level of 10, each track is 81.
        TrackHeight = BarHeight(topLevel);
        // Exactly one of IsPast, IsCurrent and IsFuture is true for any pair of levels.
        IsPast = level < currentLevel;
        IsCurrent = level == currentLevel;
        IsFuture = level > currentLevel;
    }

    public int Level { get; }

    /// <summary>Grows one fixed step a level, linearly from the bottom bar to the tallest.</summary>
    public double Height => BarHeight(Level);
    public double TrackHeight { get; }

    /// <summary>
    /// Starts at 18 for level 1 and adds 7 per level, so level 5 is 18 + 4 × 7 = 46. Level 0 or
    /// below gives 11 or less, and large levels are not capped.
    /// </summary>
    private static double BarHeight(int level) => 18 + (level - 1) * 7;
    public bool IsPast { get; }
    public bool IsCurrent { get; }
    public bool IsFuture { get; }
    public string LevelText => Level.ToString();

    public string AccessibleName => IsCurrent ? $"Level {Level}, current level"
        : IsPast ? $"Level {Level}, reached"
        : $"Level {Level}";
}
