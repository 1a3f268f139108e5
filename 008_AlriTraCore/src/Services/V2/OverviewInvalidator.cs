/*
 * Drops cached overview data for the family that the stored user info currently points at. It
 * clears that family in the snapshot coordinator and removes three key prefixes from the cache
 * store.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;

namespace AlriTra.Core.Services.V2
{
    /// <summary>
    /// <see cref="IOverviewInvalidator"/> 고용 구현 — 현재 가족 스냅샷 + overview 캐시 + parent-overview 페이지 옵션 폐기.
    /// </summary>
    public sealed class OverviewInvalidator : IOverviewInvalidator
    {
        readonly IOverviewSnapshotCoordinator _coordinator;
        readonly ICacheStore _cacheStore;
        readonly IUserInfoStorageService _userInfoStorageService;

        /// <summary>
        /// ctor.
        /// </summary>
        public OverviewInvalidator(
            IOverviewSnapshotCoordinator coordinator,
            ICacheStore cacheStore,
            IUserInfoStorageService userInfoStorageService)
        {
            _coordinator = coordinator;
            _cacheStore = cacheStore;
            _userInfoStorageService = userInfoStorageService;
        }

        /// <inheritdoc />
        public void InvalidateCurrentFamily()
        {
            var accountKey = CachePartition.GetAccountKey(_userInfoStorageService);
            var familyId = CachePartition.GetFamilyId(_userInfoStorageService);
            // With a null, empty or whitespace account key, no partition is targeted: the
            // coordinator drops every snapshot and the cache store is left as it is.
            if (string.IsNullOrWhiteSpace(accountKey))
            {
                _coordinator.InvalidateAll();
                return;
            }

            _coordinator.InvalidateFamily(accountKey, familyId);
            _cacheStore.InvalidateByPrefix(CachePartition.BuildFamilyPrefix(accountKey, familyId));
            _cacheStore.InvalidateByPrefix(CachePartition.BuildUiFamilyPrefix(accountKey, familyId));
            // The parent-overview page key is used as a prefix, so every stored entry whose key
            // starts with it is removed as well.
            _cacheStore.InvalidateByPrefix(
                CachePartition.BuildUiAccountPageKey(accountKey, "parent-overview"));
        }
    }
}
