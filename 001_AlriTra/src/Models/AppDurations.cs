/*
 * Keeps a sorted map from key to app usage detail, loaded through a storage service obtained from
 * the app's service locator, and hides self entries from every filtered read, add and save. The
 * constructor fetches the service before loading, because loading needs it. Loading, saving and
 * refreshing all run the stored map through UsageSelfExclusion.Purge. Durations returns the
 * underlying dictionary itself, so reads through it skip the self-entry filter that the other
 * accessors apply.
 */
using System.Collections.Generic;
using System.Linq;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;

namespace AlriTra.Models
{
    public class AppDurations
    {

        private readonly IUsageStorageService _usageStorageService;
        private SortedDictionary<string, AppUsageDetail> _durations;

        public AppDurations()
        {
            _usageStorageService = App.GetService<IUsageStorageService>();
            LoadDetails();
        }

        public SortedDictionary<string, AppUsageDetail> Durations => _durations;

        public void Clear()
        {
            _durations.Clear();
        }

        public bool ContainsKey(string key)
        {
            // A key that is stored but whose detail counts as a self entry reports as absent.
            return _durations.TryGetValue(key, out var detail)
                && !UsageSelfExclusion.IsSelfEntry(key, detail);
        }

        public bool TryGetValue(string key, out AppUsageDetail value)
        {
            if (!_durations.TryGetValue(key, out value)) return false;
            if (UsageSelfExclusion.IsSelfEntry(key, value))
            {
                value = null;
                return false;
            }
            return true;
        }

        public void Add(string key, AppUsageDetail value)
        {
            // Self entries are dropped silently; an ordinary key that already exists makes
            // SortedDictionary.Add throw.
            if (UsageSelfExclusion.IsSelfEntry(key, value)) return;
            _durations.Add(key, value);
        }

        public void Save()
        {
            // Purging first keeps self entries added through Durations out of what is written.
            UsageSelfExclusion.Purge(_durations);
            _usageStorageService.SaveAppUsagesInfo(_durations);
        }

        private void LoadDetails()
        {
            _durations = _usageStorageService.LoadAppUsagesInfo();
            // The map is written back only when the purge removed something, so a clean file is
            // not rewritten on every load.
            if (UsageSelfExclusion.Purge(_durations) > 0)
            {
                _usageStorageService.SaveAppUsagesInfo(_durations);
            }
        }

        // Sums the tracked time of every entry that has any, skipping self entries.
        public System.TimeSpan GetTotalTrackedDuration()
        {
            return _durations
                .Where(d => d.Value != null
                         && !UsageSelfExclusion.IsSelfEntry(d.Key, d.Value)
                         && d.Value.TrackedDuration > System.TimeSpan.Zero)
                .Aggregate(System.TimeSpan.Zero, (sum, kv) => sum + kv.Value.TrackedDuration);
        }

        public AppUsageDetail this[string key]
        {
            get
            {
                // AppDurations is a disk-backed cache that can hold a process
                // executable path or an already-redacted friendly name from an
                // older install. A write-side filter alone leaves that old file
                // in circulation, so the read path must defend itself too.
                if (!_durations.TryGetValue(key, out var detail)
                    || UsageSelfExclusion.IsSelfEntry(key, detail))
                {
                    throw new KeyNotFoundException();
                }
                return detail;
            }
            set
            {
                // Unlike the getter, which throws, the setter ignores a self entry without any
                // signal.
                if (UsageSelfExclusion.IsSelfEntry(key, value)) return;
                _durations[key] = value;
            }
        }

        public void Refresh()
        {
            // Clear empties the old dictionary before LoadDetails replaces it with a freshly
            // loaded one.
            Clear();
            LoadDetails();
        }

    }
}
