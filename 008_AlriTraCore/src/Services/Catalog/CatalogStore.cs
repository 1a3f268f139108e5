using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services.Catalog;

/// <summary>
/// Local copy of the server game catalog, kept in memory with lookup indexes and persisted to a
/// single file. Only Verified entries count as games; Rejected entries supply the known non-game
/// titles, and PendingReview entries are neither. Executables are indexed the way the classifier
/// normalizes them (file name without extension, upper case) and titles trimmed and upper-cased.
/// </summary>
public sealed class CatalogStore : ICatalogStore
{
    private const string CatalogFileName = "game_catalog.json";

    private readonly IFileService _fileService;
    private readonly ILoggerService _logger;
    private readonly string _cacheFolderPath;
    private readonly object _lock = new();

    private readonly Dictionary<string, CatalogGameMetadata> _gamesById = new(StringComparer.Ordinal);
    private readonly Dictionary<string, string> _gameIdByExecutable = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _gameIdByTitle = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _nonGameTitles = new(StringComparer.OrdinalIgnoreCase);

    private bool _isInitialized;
    private long _syncCursor;
    private long _catalogVersion;
    /// <summary>
    /// Set by changes not yet written; FlushToDisk writes only when it is set.
    /// </summary>
    private bool _isDirty;

    public CatalogStore(IFileService fileService, ILoggerService logger)
        : this(
            fileService,
            logger,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlriTra", "Cache"))
    {
    }

    internal CatalogStore(IFileService fileService, ILoggerService logger, string cacheFolderPath)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _cacheFolderPath = cacheFolderPath ?? throw new ArgumentNullException(nameof(cacheFolderPath));
        // The catalog from the last run is available to the classifier before any sync.
        LoadFromDisk();
    }

    public bool IsInitialized
    {
        get { lock (_lock) { return _isInitialized; } }
    }

    public long SyncCursor
    {
        get { lock (_lock) { return _syncCursor; } }
    }

    public long CatalogVersion
    {
        get { lock (_lock) { return _catalogVersion; } }
    }

    public bool TryGetExecutableCatalogGameId(string normalizedExecutableName, out string catalogGameId)
    {
        lock (_lock)
        {
            return _gameIdByExecutable.TryGetValue(normalizedExecutableName ?? string.Empty, out catalogGameId);
        }
    }

    public bool TryGetGameById(string catalogGameId, out CatalogGameMetadata game)
    {
        lock (_lock)
        {
            return _gamesById.TryGetValue(catalogGameId ?? string.Empty, out game);
        }
    }

    public bool TryGetGameByExecutable(string executableName, out CatalogGameMetadata game)
    {
        lock (_lock)
        {
            game = null;
            return _gameIdByExecutable.TryGetValue(NormalizeExecutable(executableName), out var id)
                   && _gamesById.TryGetValue(id, out game);
        }
    }

    public bool TryGetGameByTitle(string title, out CatalogGameMetadata game)
    {
        lock (_lock)
        {
            game = null;
            return _gameIdByTitle.TryGetValue(NormalizeTitle(title), out var id)
                   && _gamesById.TryGetValue(id, out game);
        }
    }

    public bool IsKnownGameTitle(string normalizedTitle)
    {
        lock (_lock)
        {
            return _gameIdByTitle.ContainsKey(normalizedTitle ?? string.Empty);
        }
    }

    public bool IsKnownNonGameTitle(string normalizedTitle)
    {
        lock (_lock)
        {
            return _nonGameTitles.Contains(normalizedTitle ?? string.Empty);
        }
    }

    public bool IsExecutableKnownGame(string normalizedExecutableName)
    {
        lock (_lock)
        {
            return _gameIdByExecutable.ContainsKey(normalizedExecutableName ?? string.Empty);
        }
    }

    /// <summary>
    /// Upserts every entry by id and removes those marked deleted, then records the page's cursor
    /// and catalog version.
    /// </summary>
    public void ApplySyncPage(CatalogSyncPage page, bool persistToDisk = true)
    {
        ArgumentNullException.ThrowIfNull(page);

        lock (_lock)
        {
            foreach (var entry in page.Items ?? Array.Empty<CatalogSyncEntry>())
            {
                if (entry.IsDeleted)
                {
                    _gamesById.Remove(entry.Id);
                    continue;
                }

                _gamesById[entry.Id] = new CatalogGameMetadata
                {
                    Id = entry.Id,
                    Name = entry.Name,
                    Executables = entry.Executables ?? Array.Empty<string>(),
                    Aliases = entry.Aliases ?? Array.Empty<string>(),
                    IconUrl = entry.IconUrl,
                    Category = entry.Category,
                    SourceId = entry.SourceId,
                    Source = entry.Source,
                    Status = entry.Status
                };
            }

            _syncCursor = page.NextCursor;
            _catalogVersion = page.CatalogVersion;
            _isInitialized = true;
            _isDirty = true;
            RebuildIndexes();

            if (persistToDisk)
            {
                Persist();
            }
        }
    }

    /// <summary>
    /// Empties the catalog in memory and restarts the sync position at zero. The file is left as
    /// it is until the next write.
    /// </summary>
    public void Reset()
    {
        lock (_lock)
        {
            _gamesById.Clear();
            _syncCursor = 0;
            _catalogVersion = 0;
            _isInitialized = false;
            _isDirty = true;
            RebuildIndexes();
        }
    }

    public void FlushToDisk()
    {
        lock (_lock)
        {
            if (_isDirty)
            {
                Persist();
            }
        }
    }

    /// <summary>
    /// A missing or unreadable file leaves the catalog empty and not initialized.
    /// </summary>
    public void LoadFromDisk()
    {
        CatalogFile? file;
        try
        {
            file = _fileService.Read<CatalogFile>(_cacheFolderPath, CatalogFileName);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            file = null;
        }

        lock (_lock)
        {
            _gamesById.Clear();
            foreach (var game in file?.Games ?? new List<CatalogGameMetadata>())
            {
                _gamesById[game.Id] = game;
            }

            _syncCursor = file?.SyncCursor ?? 0;
            _catalogVersion = file?.CatalogVersion ?? 0;
            _isInitialized = file is not null;
            _isDirty = false;
            RebuildIndexes();
        }
    }

    public void SaveToDisk()
    {
        lock (_lock)
        {
            Persist();
        }
    }

    /// <summary>
    /// Must be called under the lock. When two games share an executable or title, the first one
    /// indexed keeps it. A Rejected title that also names a Verified game is not a known non-game.
    /// </summary>
    private void RebuildIndexes()
    {
        _gameIdByExecutable.Clear();
        _gameIdByTitle.Clear();
        _nonGameTitles.Clear();

        foreach (var game in _gamesById.Values.Where(game => game.Status == CatalogSyncEntryStatus.Verified))
        {
            foreach (var executable in game.Executables ?? Array.Empty<string>())
            {
                var key = NormalizeExecutable(executable);
                if (key.Length > 0)
                {
                    _gameIdByExecutable.TryAdd(key, game.Id);
                }
            }

            foreach (var title in TitlesOf(game))
            {
                _gameIdByTitle.TryAdd(title, game.Id);
            }
        }

        foreach (var game in _gamesById.Values.Where(game => game.Status == CatalogSyncEntryStatus.Rejected))
        {
            foreach (var title in TitlesOf(game).Where(title => !_gameIdByTitle.ContainsKey(title)))
            {
                _nonGameTitles.Add(title);
            }
        }
    }

    private static IEnumerable<string> TitlesOf(CatalogGameMetadata game)
        => new[] { game.Name }
            .Concat(game.Aliases ?? Array.Empty<string>())
            .Select(NormalizeTitle)
            .Where(title => title.Length > 0);

    /// <summary>
    /// Must be called under the lock. A failed write is only logged, as in OfflineQueueStore.
    /// </summary>
    private void Persist()
    {
        try
        {
            _fileService.Save(_cacheFolderPath, CatalogFileName, new CatalogFile
            {
                SyncCursor = _syncCursor,
                CatalogVersion = _catalogVersion,
                Games = _gamesById.Values.ToList()
            });
            _isDirty = false;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    /// <summary>
    /// Example: " Game.EXE " becomes "GAME", the form AppClassificationService looks up.
    /// </summary>
    private static string NormalizeExecutable(string? executableName)
        => string.IsNullOrWhiteSpace(executableName)
            ? string.Empty
            : Path.GetFileNameWithoutExtension(executableName.Trim()).ToUpperInvariant();

    private static string NormalizeTitle(string? title)
        => string.IsNullOrWhiteSpace(title) ? string.Empty : title.Trim().ToUpperInvariant();

    private sealed class CatalogFile
    {
        public long SyncCursor { get; set; }
        public long CatalogVersion { get; set; }
        public List<CatalogGameMetadata> Games { get; set; } = new();
    }
}
