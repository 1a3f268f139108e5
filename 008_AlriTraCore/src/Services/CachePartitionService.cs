/*
 * Clears cached entries for an account, family or role by removing every key under the matching
 * data prefix and the matching UI prefix.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;

namespace AlriTra.Core.Services;

public sealed class CachePartitionService : ICachePartitionService
{
    private readonly ICacheStore _cacheStore;

    /// <summary>Constructs the partition invalidator.</summary>
    public CachePartitionService(ICacheStore cacheStore)
    {
        _cacheStore = cacheStore;
    }

    /// <inheritdoc />
    public void InvalidateAccount(string accountKey)
    {
        // A blank account key returns without touching the cache.
        if (string.IsNullOrWhiteSpace(accountKey))
        {
            return;
        }

        // Data and UI entries use separate prefixes, so both are cleared to keep them consistent.
        _cacheStore.InvalidateByPrefix(CachePartition.BuildAccountPrefix(accountKey));
        _cacheStore.InvalidateByPrefix(CachePartition.BuildUiAccountPrefix(accountKey));
    }

    /// <inheritdoc />
    public void InvalidateFamily(string accountKey, string familyId)
    {
        // Only the account key is checked; the family id is passed on to the prefix builders
        // unchanged.
        if (string.IsNullOrWhiteSpace(accountKey))
        {
            return;
        }

        _cacheStore.InvalidateByPrefix(CachePartition.BuildFamilyPrefix(accountKey, familyId));
        _cacheStore.InvalidateByPrefix(CachePartition.BuildUiFamilyPrefix(accountKey, familyId));
    }

    /// <inheritdoc />
    public void InvalidateRole(string accountKey, string familyId, string role)
    {
        if (string.IsNullOrWhiteSpace(accountKey))
        {
            return;
        }

        _cacheStore.InvalidateByPrefix(CachePartition.BuildRolePrefix(accountKey, familyId, role));
        _cacheStore.InvalidateByPrefix(CachePartition.BuildUiRolePrefix(accountKey, familyId, role));
    }
}
