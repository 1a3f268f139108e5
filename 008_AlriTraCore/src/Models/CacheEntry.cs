namespace AlriTra.Core.Models;

/// <summary>
/// One cache file: the key it was stored under, the cached JSON and when it was stored.
/// </summary>
public sealed class CacheEntry
{
    public string CacheKey { get; set; } = string.Empty;

    public string JsonPayload { get; set; } = string.Empty;

    public DateTime CachedAtUtc { get; set; }
}
