namespace AlriTra.Core.Contracts.Classification;

/// <summary>
/// Confidence tier assigned to a process after inference/classification.
/// </summary>
public enum GameConfidenceTier
{
    /// <summary>
    /// Ordered from least to most confident.
    /// </summary>
    Low,
    Medium,
    High
}
