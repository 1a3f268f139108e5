namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// The account, family and role a snapshot was saved for, as CachePartition resolves them. A
/// snapshot is only used while all three still match the current user.
/// </summary>
public sealed class CachePartitionMetadata
{
    public string Account { get; set; } = string.Empty;

    public string FamilyId { get; set; } = string.Empty;

    public string Role { get; set; } = string.Empty;
}
