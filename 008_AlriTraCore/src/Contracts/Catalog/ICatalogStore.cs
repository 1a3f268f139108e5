/*
 * Contract for a local game catalog: lookups map executables, titles and ids to catalog games,
 * title checks separate known games from known non-games, and sync pages are applied and
 * persisted. Parameter names mark which lookups expect already-normalized input and which take raw
 * values.
 */
namespace AlriTra.Core.Contracts.Catalog;

public interface ICatalogStore
{
    bool IsInitialized { get; }
    long SyncCursor { get; }
    long CatalogVersion { get; }

    bool TryGetExecutableCatalogGameId(string normalizedExecutableName, out string catalogGameId);
    bool TryGetGameById(string catalogGameId, out CatalogGameMetadata game);
    bool TryGetGameByExecutable(string executableName, out CatalogGameMetadata game);
    bool TryGetGameByTitle(string title, out CatalogGameMetadata game);
    bool IsKnownGameTitle(string normalizedTitle);
    bool IsKnownNonGameTitle(string normalizedTitle);
    bool IsExecutableKnownGame(string normalizedExecutableName);
    void ApplySyncPage(CatalogSyncPage page, bool persistToDisk = true);
    void Reset();
    void FlushToDisk();

    /// <summary>Reloads catalog data from persisted local storage.</summary>
    void LoadFromDisk();

    /// <summary>Persists the current catalog state to local storage.</summary>
    void SaveToDisk();
}
