/*
 * Persists JSON payloads as files in one cache folder, one file per cache key, with each payload
 * wrapped together with its key and the UTC time it was stored. File names are the lowercase hex
 * SHA-256 of the key, so any key maps to a fixed-length name, but a key can't be recovered from
 * its name. InvalidateByPrefix therefore has to open each file to read the stored key. Reads treat
 * entries older than a maximum age as missing. Each public method logs and absorbs exceptions, so
 * a failed store behaves as a no-op and a failed read as a cache miss.
 */
using System.Security.Cryptography;
using System.Text;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;
using System.IO.Abstractions;

namespace AlriTra.Core.Services;

public class CacheStore : ICacheStore
{
    /// <summary>
    /// Files with these names are skipped by InvalidateByPrefix, so they are never parsed as cache
    /// entries or deleted; the match ignores case.
    /// </summary>
    private static readonly HashSet<string> ExcludedFileNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "offline_queue.json",
        "pending-sessions.json"
    };

    private readonly IFileService _fileService;
    private readonly IDirectory _directory;
    private readonly ILoggerService _logger;
    private readonly ResilienceOptions _options;
    private readonly string _cacheFolderPath;

    public CacheStore(IFileService fileService, IDirectory directory, ILoggerService logger, ResilienceOptions options)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _directory = directory ?? throw new ArgumentNullException(nameof(directory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        // The default folder is AlriTra\Cache under the user's local application data.
        _cacheFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "AlriTra",
            "Cache");
    }

    /// <summary>
    /// Takes an explicit folder path and otherwise applies the same null checks as the public
    /// constructor.
    /// </summary>
    internal CacheStore(IFileService fileService, IDirectory directory, ILoggerService logger, ResilienceOptions options, string cacheFolderPath)
    {
        _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _directory = directory ?? throw new ArgumentNullException(nameof(directory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _cacheFolderPath = cacheFolderPath ?? throw new ArgumentNullException(nameof(cacheFolderPath));
    }

    public void Store(string cacheKey, string jsonPayload)
    {
        try
        {
            // The same key always yields the same file name, so storing a key again targets the
            // file written earlier.
            var fileName = ToFileName(cacheKey);
            var entry = new CacheEntry
            {
                CacheKey = cacheKey,
                JsonPayload = jsonPayload,
                CachedAtUtc = DateTime.UtcNow
            };
            _fileService.Save(_cacheFolderPath, fileName, entry);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    public string? TryGet(
        string cacheKey,
        TimeSpan? maxAge = null)
    {
        try
        {
            var fileName = ToFileName(cacheKey);
            var entry = _fileService.Read<CacheEntry>(_cacheFolderPath, fileName);

            if (entry is null)
                return null;

            // The check is strict. With a one-hour maximum, an entry cached 90 minutes ago returns
            // null, while one exactly an hour old is still returned.
            var effectiveMaxAge = maxAge ?? _options.MaxCacheAge;
            if (DateTime.UtcNow - entry.CachedAtUtc > effectiveMaxAge)
                return null;

            return entry.JsonPayload;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return null;
        }
    }

    public void InvalidateByPrefix(string prefix)
    {
        try
        {
            // A missing folder means nothing was ever cached, so there is nothing to remove.
            if (!_directory.Exists(_cacheFolderPath))
                return;

            var files = _directory.GetFiles(_cacheFolderPath, "*.json");
            // The try surrounds the whole loop, so an exception on one file stops the remaining
            // files from being checked.
            foreach (var file in files)
            {
                // Extract just the filename from the full path
                var fileName = Path.GetFileName(file);

                if (ExcludedFileNames.Contains(fileName))
                    continue;

                var entry = _fileService.Read<CacheEntry>(_cacheFolderPath, fileName);
                // Files that read back as null are left in place, and the prefix test ignores
                // case.
                if (entry is not null && entry.CacheKey.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    _fileService.Delete(_cacheFolderPath, fileName);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    /// <summary>
    /// Produces 64 lowercase hex characters plus ".json", a 69-character name whatever the key's
    /// length or characters.
    /// </summary>
    internal static string ToFileName(string cacheKey)
    {
        var hashBytes = SHA256.HashData(Encoding.UTF8.GetBytes(cacheKey));
        return Convert.ToHexString(hashBytes).ToLowerInvariant() + ".json";
    }
}
