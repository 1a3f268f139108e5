/*
 * Accumulates per-app usage in an in-memory sorted map and rewrites the whole map as indented JSON
 * to AppUsageData.json after every update. The path is relative, so the file lands in the current
 * working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlriTra.Core.Contracts.Session;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace AlriTra.Models
{
    public class AppUsageTracker
    {
        private const string _filePath = "AppUsageData.json";
        private readonly SortedDictionary<string, AppUsageDetail> _usageData = new();

        public void UpdateUsage(string appName, DateTime startTime, DateTime endTime, TimeSpan durationInMinutes, bool IsTracked)
        {
            // The first update for an app creates its detail lazily.
            if (!_usageData.TryGetValue(appName, out var appUsage))
            {
                appUsage = new AppUsageDetail();
                _usageData[appName] = appUsage;
            }

            // Only TotalDuration grows here; the tracked flag goes into the session and
            // TrackedDuration is left as it was.
            appUsage.TotalDuration += durationInMinutes;
            appUsage.Sessions.Add(Session.Create(IsTracked, durationInMinutes, startTime, endTime));

            SaveData();
        }

        private void SaveData()
        {
            string json = JsonConvert.SerializeObject(_usageData, Formatting.Indented);
            File.WriteAllText(_filePath, json);
        }

        public SortedDictionary<string, AppUsageDetail> GetUsageData()
        {
            // Returns the live map, so caller edits are only written at the next UpdateUsage.
            return _usageData;
        }

    }
}
