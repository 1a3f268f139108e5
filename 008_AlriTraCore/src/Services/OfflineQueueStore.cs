/*
 * Keeps offline queue entries in an in-memory list that is read once from offline_queue.json
 * through IFileService during construction, and rewrites the whole file after each change. All
 * list access goes through one lock. File errors are logged and swallowed, so after a failed write
 * the list and the file can differ until a later save succeeds.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services;

public class OfflineQueueStore : IOfflineQueueStore
{
    private const string QueueFileName = "offline_queue.json";

    private readonly IFileService _fileService;
    private readonly ILoggerService _logger;
    private readonly string _cacheFolderPath;
    private readonly object _lock = new();

    /// <summary>
    /// This list is the source of truth between writes, and only the constructors and the
    /// lock-guarded methods touch it.
    /// </summary>
    private List<OfflineQueueEntry> _queue;

    public OfflineQueueStore(IFileService fileService, ILoggerService logger)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _cacheFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "AlriTra", "Cache");
        _queue = LoadQueue();
    }

    /// <summary>
    /// Test-friendly constructor that allows specifying a custom cache folder path.
    /// </summary>
    internal OfflineQueueStore(IFileService fileService, ILoggerService logger, string cacheFolderPath)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _cacheFolderPath = cacheFolderPath ?? throw new ArgumentNullException(nameof(cacheFolderPath));
        _queue = LoadQueue();
    }

    public int Count
    {
        get
        {
            lock (_lock)
            {
                return _queue.Count;
            }
        }
    }

    /// <summary>
    /// No duplicate check is made, so enqueuing an entry twice stores it twice.
    /// </summary>
    public void Enqueue(OfflineQueueEntry entry)
    {
        if (entry == null)
        {
            throw new ArgumentNullException(nameof(entry));
        }

        lock (_lock)
        {
            _queue.Add(entry);
            Persist();
        }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can iterate while other threads change the
    /// queue.
    /// </summary>
    public IReadOnlyList<OfflineQueueEntry> GetAll()
    {
        lock (_lock)
        {
            return _queue.ToList().AsReadOnly();
        }
    }

    /// <summary>
    /// Removes every entry with a matching Id, and writes only when at least one was removed. An
    /// unknown Id changes nothing.
    /// </summary>
    public void Remove(string entryId)
    {
        if (entryId == null)
        {
            throw new ArgumentNullException(nameof(entryId));
        }

        lock (_lock)
        {
            var removed = _queue.RemoveAll(e => e.Id == entryId);
            if (removed > 0)
            {
                Persist();
            }
        }
    }

    public void Clear()
    {
        lock (_lock)
        {
            _queue.Clear();
            Persist();
        }
    }

    /// <summary>
    /// A null result or a read error both start the queue empty, and the error is logged.
    /// </summary>
    private List<OfflineQueueEntry> LoadQueue()
    {
        try
        {
            return _fileService.Read<List<OfflineQueueEntry>>(_cacheFolderPath, QueueFileName) ?? new List<OfflineQueueEntry>();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return new List<OfflineQueueEntry>();
        }
    }

    private void Persist()
    {
        try
        {
            _fileService.Save(_cacheFolderPath, QueueFileName, _queue);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
