/*
 * Immutable catalog game record with executable and alias lists, icon, category, source and review
 * status; Id and both lists default to empty, other strings to null.
 */
namespace AlriTra.Core.Contracts.Catalog;

public sealed class CatalogGameMetadata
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
}
