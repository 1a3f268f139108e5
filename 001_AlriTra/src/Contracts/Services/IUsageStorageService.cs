/*
 * Stores and reloads usage totals for game time, screen time, break game time and break time, plus
 * a per-app usage map. Loads return TimeSpan?, so callers must handle null apart from a zero
 * duration.
 */
using AlriTra.Models;

namespace AlriTra.Contracts.Services;

public interface IUsageStorageService
{
    public void SaveGameUsageInfo(TimeSpan timeSpan);
    public void SaveScreenTimeUsageInfo(TimeSpan timeSpan);
    public void SaveBreakGameTimeUsageInfo(TimeSpan timeSpan);
    public void SaveBreakTimeUsageInfo(TimeSpan timeSpan);
    public TimeSpan? LoadGameUsageInfo();
    public TimeSpan? LoadScreenTimeUsageInfo();
    public TimeSpan? LoadBreakGameTimeUsageInfo();
    public TimeSpan? LoadBreakTimeUsageInfo();
    /// <summary>
    /// Child loads take a user id and have no matching save or clear.
    /// </summary>
    public TimeSpan? LoadChildGameUsageInfo(string childUserId);
    public TimeSpan? LoadChildScreenTimeUsageInfo(string childUserId);
    public TimeSpan? LoadChildBreakGameTimeUsageInfo(string childUserId);
    public TimeSpan? LoadChildBreakTimeUsageInfo(string childUserId);
    void ClearGameUsageInfo();
    void ClearBreakTimeUsageInfo();
    void ClearScreenTimeUsageInfo();
    void ClearBreakGameTimeUsageInfo();
    void SaveAppUsagesInfo(SortedDictionary<string, AppUsageDetail> appUsages);
    void ClearAppUsagesInfo();
    SortedDictionary<string, AppUsageDetail> LoadAppUsagesInfo();
    string GetTodayDate();
}
