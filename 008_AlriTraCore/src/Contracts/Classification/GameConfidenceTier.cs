namespace AlriTra.Core.Contracts.Classification;

/// <summary>
/// Confidence tier assigned to a process after inference/classification.
/// </summary>
public enum GameConfidenceTier
{
    /// <summary>
    /// Ordered from least to most confident. Unknown, the default, means not classified yet.
    /// </summary>
    Unknown,
    Low,
    Medium,
    High
}
