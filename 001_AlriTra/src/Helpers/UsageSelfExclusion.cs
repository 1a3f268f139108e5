using AlriTra.Core.Services.Classification;
using AlriTra.Models;

namespace AlriTra.Helpers;

/// <summary>
/// Keeps the app's own foreground and top-application entries out of monitor output.
/// </summary>
public static class UsageSelfExclusion
{
    /// <summary>
    /// True when <paramref name="key"/>/<paramref name="detail"/> identify this running build by
    /// executable name or owned process path (see <see cref="SelfIdentityPolicy"/>).
    /// </summary>
    public static bool IsSelfEntry(string key, AppUsageDetail? detail)
    {
        // Keys may carry an "exe:" prefix, which is removed before matching the executable name.
        if (SelfIdentityPolicy.IdentifiesSelf(StripExePrefix(key)))
        {
            return true;
        }

        if (detail is null)
        {
            return false;
        }

        if (SelfIdentityPolicy.IdentifiesSelf(detail.AppName))
        {
            return true;
        }

        // Matches on the process path alone, with no process name.
        return SelfIdentityPolicy.IsOwnedProcess(processName: null, detail.ProcessPath);
    }

    /// <summary>Removes every self entry from <paramref name="durations"/>; returns how many were removed.</summary>
    public static int Purge(SortedDictionary<string, AppUsageDetail> durations)
    {
        // The keys are collected first, because removing entries while enumerating the dictionary
        // would throw.
        var selfKeys = durations
            .Where(entry => IsSelfEntry(entry.Key, entry.Value))
            .Select(entry => entry.Key)
            .ToList();

        foreach (var key in selfKeys)
        {
            durations.Remove(key);
        }

        return selfKeys.Count;
    }

    private static string StripExePrefix(string key)
    {
        const string prefix = "exe:";
        return key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
            ? key[prefix.Length..]
            : key;
    }
}
