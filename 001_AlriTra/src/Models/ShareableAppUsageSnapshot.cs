/*
 * Groups app usage entries under an optional day; Empty has no day and no apps.
 */
namespace AlriTra.Models;

public sealed record ShareableAppUsageSnapshot(
    string? Day,
    IReadOnlyList<ShareableAppUsage> Apps)
{
    public static ShareableAppUsageSnapshot Empty { get; } = new(null, Array.Empty<ShareableAppUsage>());
}
