namespace AlriTra.Core.Contracts.Classification;

/// <summary>
/// Immutable signal bundle used during game classification.
/// </summary>
public record GameClassificationContext(
    string? NormalizedWindowTitle,
    string? ProcessName,
    string? ExecutablePathNormalized,
    uint? ProcessId
);
