namespace AlriTra.Core.Services.Catalog;

/// <summary>
/// Synchronizes the known-games registry with the server game catalog.
/// </summary>
public interface IGameCatalogSyncService
{
    /// <summary>
    /// Runs a catalog synchronization.
    /// </summary>
    Task SyncAsync(CancellationToken cancellationToken = default);
}
