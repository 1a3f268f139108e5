/*
 * Keeps JSON snapshots of the parent and child overview pages in a cache store, keyed per user
 * through CachePartition. Reads honour MaxCacheAge and reject snapshots whose stored partition
 * doesn't match the current user. Any exception is logged and treated as a miss. The parent
 * overview is also written to a second key built from the account alone, which
 * TryGetParentOverview reads when the full-partition key misses. Keys beginning with "anon/" are
 * never read, written or cleared through the per-caller path.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Helpers;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models;
using AlriTra.Core.Models.LandingCache;
using Newtonsoft.Json;

namespace AlriTra.Core.Services
{
    public sealed class LandingPageCache : ILandingPageCache
    {
        private readonly ICacheStore _cacheStore;
        private readonly IUserInfoStorageService _userInfoStorageService;
        private readonly ResilienceOptions _options;
        private readonly ILoggerService _logger;

        public LandingPageCache(
            ICacheStore cacheStore,
            IUserInfoStorageService userInfoStorageService,
            ResilienceOptions options,
            ILoggerService logger)
        {
            _cacheStore = cacheStore;
            _userInfoStorageService = userInfoStorageService;
            _options = options;
            _logger = logger;
        }

        public ParentOverviewSnapshot? TryGetParentOverview()
        {
            var snapshot = TryGetSnapshot<ParentOverviewSnapshot>("parent-overview");
            if (snapshot != null)
                return snapshot;

            // Reached only when the full-partition key misses or its snapshot is rejected.
            return TryGetParentOverviewFromAccountFallback();
        }

        public void SaveParentOverview(ParentOverviewSnapshot snapshot)
        {
            SaveSnapshot("parent-overview", snapshot);
            // Runs even when SaveSnapshot skipped an "anon/" key, as long as an account key is
            // available.
            StoreAccountParentOverview(snapshot);
        }

        public void ClearParentOverview()
        {
            ClearSnapshot("parent-overview");
            // The account slot is cleared separately, even when the caller key is anonymous.
            var accountKey = TryGetAccountParentOverviewKey();
            if (accountKey != null)
                _cacheStore.InvalidateByPrefix(accountKey);
        }

        public ChildOverviewSnapshot? TryGetChildOverview() => TryGetSnapshot<ChildOverviewSnapshot>("child-overview");

        public void SaveChildOverview(ChildOverviewSnapshot snapshot) => SaveSnapshot("child-overview", snapshot);

        public void ClearChildOverview() => ClearSnapshot("child-overview");

        private T? TryGetSnapshot<T>(string pageKey) where T : class
        {
            var callerKey = CachePartition.BuildUiCacheKey(_userInfoStorageService, pageKey);
            // Anonymous callers always miss.
            if (callerKey.StartsWith("anon/", StringComparison.Ordinal))
                return null;

            try
            {
                var json = _cacheStore.TryGet(callerKey, _options.MaxCacheAge);
                if (json == null)
                    return null;

                var snapshot = JsonConvert.DeserializeObject<T>(json);
                if (snapshot == null)
                    return null;

                // Both snapshot types store the account, family ID and role they were saved under,
                // and a mismatch with the current user is a miss. Any other T skips this check.
                if (snapshot is ParentOverviewSnapshot parentSnapshot
                    && !CachePartition.MatchesCurrentPartition(_userInfoStorageService, parentSnapshot.Partition.Account, parentSnapshot.Partition.FamilyId, parentSnapshot.Partition.Role))
                {
                    return null;
                }

                if (snapshot is ChildOverviewSnapshot childSnapshot
                    && !CachePartition.MatchesCurrentPartition(_userInfoStorageService, childSnapshot.Partition.Account, childSnapshot.Partition.FamilyId, childSnapshot.Partition.Role))
                {
                    return null;
                }

                return snapshot;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Falls back to the account-only parent-overview slot when family ID is unavailable.
        /// </summary>
        private ParentOverviewSnapshot? TryGetParentOverviewFromAccountFallback()
        {
            var accountKey = TryGetAccountParentOverviewKey();
            var account = CachePartition.GetAccountKey(_userInfoStorageService);
            // Both the slot key and the account are required; a blank account yields neither.
            if (accountKey == null || string.IsNullOrWhiteSpace(account))
                return null;

            try
            {
                var json = _cacheStore.TryGet(accountKey, _options.MaxCacheAge);
                if (json == null)
                    return null;

                var snapshot = JsonConvert.DeserializeObject<ParentOverviewSnapshot>(json);
                if (snapshot == null)
                    return null;

                // Compared case-insensitively, so an account stored in upper case still matches
                // the same account in lower case.
                if (!string.Equals(snapshot.Partition.Account, account, StringComparison.OrdinalIgnoreCase))
                    return null;

                var currentFamilyId = CachePartition.GetFamilyId(_userInfoStorageService);
                // If GetFamilyId returns "none", in any letter case, the lookup ends as a miss
                // before the partition check.
                if (string.Equals(currentFamilyId, "none", StringComparison.OrdinalIgnoreCase))
                    return null;

                // Besides the account, the stored family ID and role must also pass the
                // current-partition match.
                return CachePartition.MatchesCurrentPartition(_userInfoStorageService, snapshot.Partition.Account, snapshot.Partition.FamilyId, snapshot.Partition.Role)
                    ? snapshot
                    : null;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return null;
            }
        }

        private void StoreAccountParentOverview(ParentOverviewSnapshot snapshot)
        {
            var accountKey = TryGetAccountParentOverviewKey();
            if (accountKey == null)
                return;

            // Failures here are logged and swallowed, so a failed account-slot write never stops
            // SaveParentOverview.
            try
            {
                var json = JsonHandler.Serialize(snapshot);
                _cacheStore.Store(accountKey, json);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private string? TryGetAccountParentOverviewKey()
        {
            var account = CachePartition.GetAccountKey(_userInfoStorageService);
            if (string.IsNullOrWhiteSpace(account))
                return null;

            // Takes only the account and the page name, so this key doesn't depend on family ID or
            // role.
            return CachePartition.BuildUiAccountPageKey(account, "parent-overview");
        }

        private void SaveSnapshot<T>(string pageKey, T snapshot) where T : class
        {
            var callerKey = CachePartition.BuildUiCacheKey(_userInfoStorageService, pageKey);
            if (callerKey.StartsWith("anon/", StringComparison.Ordinal))
                return;

            try
            {
                var json = JsonHandler.Serialize(snapshot);
                _cacheStore.Store(callerKey, json);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private void ClearSnapshot(string pageKey)
        {
            var callerKey = CachePartition.BuildUiCacheKey(_userInfoStorageService, pageKey);
            if (callerKey.StartsWith("anon/", StringComparison.Ordinal))
                return;

            // The caller key is passed as a prefix, so entries whose keys begin with it are
            // invalidated as well.
            _cacheStore.InvalidateByPrefix(callerKey);
        }
    }
}
