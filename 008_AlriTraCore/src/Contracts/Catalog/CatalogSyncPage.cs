/*
 * One page of catalog sync data holds entries plus a cursor, the catalog version and a flag for
 * further pages. Each entry has the same fields as CatalogGameMetadata, plus IsDeleted.
 */
namespace AlriTra.Core.Contracts.Catalog;

public sealed class CatalogSyncPage
{
    /// <summary>
    /// Defaults to an empty array, so consumers can iterate a page with no items without a null
    /// check.
    /// </summary>
    public IReadOnlyList<CatalogSyncEntry> Items { get; init; } = Array.Empty<CatalogSyncEntry>();
    public long NextCursor { get; init; }
    public long CatalogVersion { get; init; }
    public bool HasMore { get; init; }
}

public sealed class CatalogSyncEntry
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; }
    public IReadOnlyList<string> Executables { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> Aliases { get; init; } = Array.Empty<string>();
    public string IconUrl { get; init; }
    public string Category { get; init; }
    public string SourceId { get; init; }
    public CatalogSyncEntrySource Source { get; init; }
    public CatalogSyncEntryStatus Status { get; init; }
    public bool IsDeleted { get; init; }
}
