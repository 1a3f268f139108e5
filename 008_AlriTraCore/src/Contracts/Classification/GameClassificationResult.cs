/*
 * Holds one classification outcome whose tier comes from the score, using the bands in
 * GameClassificationScoreThresholds. The constructor is private, so outside code builds results
 * through two factories. CreateFromScore computes the tier. Create accepts the caller's tier but
 * throws when it disagrees with the score.
 */
namespace AlriTra.Core.Contracts.Classification;

/// <summary>
/// Classification outcome with tier and score used for matching/tracking decisions.
/// </summary>
public record GameClassificationResult
{
    public GameConfidenceTier Tier { get; init; }
    public double Score { get; init; }
    public bool IsExcluded { get; init; }
    public bool IsUntrackedOverride { get; init; }
    public bool CountsTowardTrackedGameTime { get; init; }
    public bool MeetsHardActionThreshold { get; init; }

    /// <summary>
    /// Private, so outside code must use CreateFromScore or Create, which derive or verify Tier
    /// from Score.
    /// </summary>
    private GameClassificationResult(
        GameConfidenceTier tier,
        double score,
        bool isExcluded,
        bool isUntrackedOverride,
        bool countsTowardTrackedGameTime,
        bool meetsHardActionThreshold)
    {
        Tier = tier;
        Score = score;
        IsExcluded = isExcluded;
        IsUntrackedOverride = isUntrackedOverride;
        CountsTowardTrackedGameTime = countsTowardTrackedGameTime;
        MeetsHardActionThreshold = meetsHardActionThreshold;
    }

    /// <summary>
    /// Creates a classification result from raw score by deriving tier automatically.
    /// </summary>
    public static GameClassificationResult CreateFromScore(
        double score,
        bool isExcluded,
        bool isUntrackedOverride,
        bool countsTowardTrackedGameTime,
        bool meetsHardActionThreshold)
    {
        // Example: a score of 60 is at least 45 but below 75, so the tier becomes Medium.
        var tier = ComputeTierFromScore(score);

        return new GameClassificationResult(
            tier,
            score,
            isExcluded,
            isUntrackedOverride,
            countsTowardTrackedGameTime,
            meetsHardActionThreshold);
    }

    /// <summary>
    /// Creates a classification result while validating that explicit tier matches score band.
    /// </summary>
    public static GameClassificationResult Create(
        GameConfidenceTier tier,
        double score,
        bool isExcluded,
        bool isUntrackedOverride,
        bool countsTowardTrackedGameTime,
        bool meetsHardActionThreshold)
    {
        var expectedTier = ComputeTierFromScore(score);
        // The explicit tier must equal the computed band. For example, High with score 70 throws,
        // since 70 is below 75 and maps to Medium.
        if (tier != expectedTier)
        {
            throw new ArgumentException($"Tier {tier} is inconsistent with Score {score}. Expected tier: {expectedTier}.");
        }

        return new GameClassificationResult(
            tier,
            score,
            isExcluded,
            isUntrackedOverride,
            countsTowardTrackedGameTime,
            meetsHardActionThreshold);
    }

    /// <summary>
    /// Tests the higher threshold first so each score lands in one band: 75 or more is High, 45 up
    /// to 75 is Medium, anything lower is Low, and NaN is Low because both comparisons fail.
    /// Unknown is never returned.
    /// </summary>
    private static GameConfidenceTier ComputeTierFromScore(double score)
    {
        if (score >= GameClassificationScoreThresholds.HighMinScore)
        {
            return GameConfidenceTier.High;
        }

        if (score >= GameClassificationScoreThresholds.MediumMinScore)
        {
            return GameConfidenceTier.Medium;
        }

        return GameConfidenceTier.Low;
    }
}
