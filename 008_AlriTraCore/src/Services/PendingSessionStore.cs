using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Session;

namespace AlriTra.Core.Services;

/// <summary>
/// Holds the pending sessions in memory and mirrors every change to a single file, in the same
/// way as OfflineQueueStore. A write failure is only logged, so the memory copy can run ahead of
/// the file until the next successful write.
/// </summary>
public class PendingSessionStore : IPendingSessionStore
{
    private const string StoreFileName = "pending_sessions.json";

    /// <summary>
    /// Longest wait between retries once the fast retries are used up.
    /// </summary>
    private static readonly TimeSpan MaxRetryDelay = TimeSpan.FromHours(1);

    private readonly IFileService _fileService;
    private readonly ILoggerService _logger;
    private readonly string _cacheFolderPath;
    private readonly object _lock = new();

    private readonly List<PendingSession> _entries;

    public PendingSessionStore(IFileService fileService, ILoggerService logger)
        : this(
            fileService,
            logger,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlriTra", "Cache"))
    {
    }

    internal PendingSessionStore(IFileService fileService, ILoggerService logger, string cacheFolderPath)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _cacheFolderPath = cacheFolderPath ?? throw new ArgumentNullException(nameof(cacheFolderPath));
        // An unreadable or missing file starts an empty store instead of failing construction.
        _entries = Load();
    }

    public int Count
    {
        get
        {
            lock (_lock)
            {
                return _entries.Count;
            }
        }
    }

    public void Enqueue(PendingSession entry)
    {
        ArgumentNullException.ThrowIfNull(entry);

        lock (_lock)
        {
            _entries.Add(entry);
            Persist();
        }
    }

    public IReadOnlyList<PendingSession> LoadForUser(string userId)
    {
        lock (_lock)
        {
            return _entries
                .Where(entry => string.Equals(entry.UserId, userId, StringComparison.Ordinal))
                .ToList()
                .AsReadOnly();
        }
    }

    public IReadOnlyList<PendingSession> LoadAll()
    {
        lock (_lock)
        {
            // A copy, so callers can iterate while other threads change the store.
            return _entries.ToList().AsReadOnly();
        }
    }

    public void Remove(IEnumerable<string> entryIds)
    {
        ArgumentNullException.ThrowIfNull(entryIds);
        var ids = entryIds.ToHashSet(StringComparer.Ordinal);

        lock (_lock)
        {
            // The write is skipped when nothing matched.
            if (_entries.RemoveAll(entry => ids.Contains(entry.Id)) > 0)
            {
                Persist();
            }
        }
    }

    /// <summary>
    /// The first SessionSyncService.FastRetryAttempts failures leave the entry due at once, so the
    /// next sync tick retries it. After that the wait doubles from two minutes per failure, up to
    /// one hour.
    /// </summary>
    public void IncrementAttempts(IEnumerable<string> entryIds)
    {
        ArgumentNullException.ThrowIfNull(entryIds);
        var ids = entryIds.ToHashSet(StringComparer.Ordinal);
        var nowUtc = DateTime.UtcNow;

        lock (_lock)
        {
            var changed = false;
            foreach (var entry in _entries.Where(entry => ids.Contains(entry.Id)))
            {
                entry.AttemptCount++;
                entry.NextAttemptAtUtc = nowUtc + GetRetryDelay(entry.AttemptCount);
                changed = true;
            }

            if (changed)
            {
                Persist();
            }
        }
    }

    private static TimeSpan GetRetryDelay(int attemptCount)
    {
        var slowAttempts = attemptCount - SessionSyncService.FastRetryAttempts;
        if (slowAttempts <= 0)
        {
            return TimeSpan.Zero;
        }

        // The exponent is capped so the shift cannot overflow; by then the delay is at the cap.
        var delay = TimeSpan.FromMinutes(1L << Math.Min(slowAttempts, 10));
        return delay < MaxRetryDelay ? delay : MaxRetryDelay;
    }

    private List<PendingSession> Load()
    {
        try
        {
            return _fileService.Read<List<PendingSession>>(_cacheFolderPath, StoreFileName) ?? new List<PendingSession>();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return new List<PendingSession>();
        }
    }

    private void Persist()
    {
        try
        {
            _fileService.Save(_cacheFolderPath, StoreFileName, _entries);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
