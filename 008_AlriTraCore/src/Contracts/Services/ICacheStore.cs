/*
 * JSON string cache by key; TryGet may return null and accepts an optional maximum age.
 */
namespace AlriTra.Core.Contracts.Services;

public interface ICacheStore
{
    void Store(string cacheKey, string jsonPayload);
    string? TryGet(string cacheKey, TimeSpan? maxAge = null);
    void InvalidateByPrefix(string prefix);
}
