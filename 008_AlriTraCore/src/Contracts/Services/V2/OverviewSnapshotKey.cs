/*
 * Builds a four-part key for overview snapshots and compares it without regard to case. Create
 * trims each part and turns null or whitespace into an empty string, so a missing child id and a
 * blank one match. The comparer matches all parts ordinal-ignore-case, and its hash agrees with
 * that equality.
 */
namespace AlriTra.Core.Contracts.Services.V2;

public readonly record struct OverviewSnapshotKey(
    string AccountUserId,
    string FamilyId,
    string Role,
    string SelectedChildUserId
)
{
    public static OverviewSnapshotKey Create(
        string accountUserId,
        string familyId,
        string role,
        string? selectedChildUserId = null
    )
    {
        // Example: "  Parent " becomes "Parent", while null and "   " both become empty.
        static string Normalize(string? value)
            => string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();

        return new OverviewSnapshotKey(
            Normalize(accountUserId),
            Normalize(familyId),
            Normalize(role),
            Normalize(selectedChildUserId)
        );
    }
}

public sealed class OverviewSnapshotKeyComparer : IEqualityComparer<OverviewSnapshotKey>
{
    public static OverviewSnapshotKeyComparer Instance { get; } = new();

    private OverviewSnapshotKeyComparer()
    {
    }

    public bool Equals(OverviewSnapshotKey x, OverviewSnapshotKey y)
        => string.Equals(x.AccountUserId, y.AccountUserId, StringComparison.OrdinalIgnoreCase) &&
           string.Equals(x.FamilyId, y.FamilyId, StringComparison.OrdinalIgnoreCase) &&
           string.Equals(x.Role, y.Role, StringComparison.OrdinalIgnoreCase) &&
           string.Equals(x.SelectedChildUserId, y.SelectedChildUserId, StringComparison.OrdinalIgnoreCase);

    public int GetHashCode(OverviewSnapshotKey obj)
    {
        var hash = new HashCode();
        // Each part is hashed with the same case-insensitive comparer used in Equals, so "ABC" and
        // "abc" give equal hashes, as a dictionary needs.
        hash.Add(obj.AccountUserId, StringComparer.OrdinalIgnoreCase);
        hash.Add(obj.FamilyId, StringComparer.OrdinalIgnoreCase);
        hash.Add(obj.Role, StringComparer.OrdinalIgnoreCase);
        hash.Add(obj.SelectedChildUserId, StringComparer.OrdinalIgnoreCase);
        return hash.ToHashCode();
    }
}
