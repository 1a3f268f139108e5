namespace AlriTra.Core.Contracts.Classification;

/// <summary>
/// Score thresholds used to map continuous inference scores into coarse confidence tiers.
/// </summary>
public static class GameClassificationScoreThresholds
{
    /// <summary>No separate Low range: scores below this value map to Low.</summary>
    public const double MediumMinScore = 45.0;
    /// <summary>
    /// Scores at or above this value map to High.
    /// </summary>
    public const double HighMinScore = 75.0;
}
