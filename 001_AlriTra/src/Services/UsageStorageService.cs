/*
 * Keeps per-day usage totals (game, screen, break game, break time) under keys built from a name,
 * a user id, the current family id and the day string, and delegates the reads and writes to
 * TimeSpanStorageHelper. App usage details are stored as JSON in one file per day under the local
 * application data folder. The day comes from trusted UTC time resolved through the family policy
 * clock, falling back to the local date provider, so keys change when that day changes. The child
 * variants substitute a given user id but still use the current family id.
 */
using ApplicationInsights.Core.Interfaces;
using System.Text.Json;
using Windows.Storage;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.Services;

public class UsageStorageService : IUsageStorageService
{
    private readonly ILoggerService _logger;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IFamilyPolicyClockResolver _familyPolicyClockResolver;
    /// <summary>
    /// Resolved through the app's service locator on every access, so a user change takes effect on
    /// the next key that is built.
    /// </summary>
    private static string CurrentUserId => App.GetService<ICurrentUserService>().GetUserId();

    public UsageStorageService(
        ILoggerService logger,
        IDateTimeProvider dateTimeProvider,
        ITrustedTimeProvider trustedTimeProvider,
        IFamilyPolicyClockResolver familyPolicyClockResolver)
    {
        _logger = logger;
        _dateTimeProvider = dateTimeProvider;
        _trustedTimeProvider = trustedTimeProvider;
        _familyPolicyClockResolver = familyPolicyClockResolver;
    }

    /// <summary>
    /// Example: key "GameUsage", user "u1", family "f1" gives "GameUsage|u1|f1|" followed by the
    /// yyyy-MM-dd day. A null user id falls back to the current user, and a null family id leaves
    /// an empty segment, giving "GameUsage|u1||" followed by the day.
    /// </summary>
    private static string GetTodayKey(
        string key,
        string delimiter,
        string? userId,
        string? familyId,
        string todayDate) =>
        key + delimiter +
        (userId ?? CurrentUserId) + delimiter +
        (familyId ?? string.Empty) + delimiter +
        todayDate;

    private string GetTodayKey(string key, string delimiter = "|", string? userId = null) =>
        GetTodayKey(key, delimiter, userId, CurrentFamilyId, GetTodayDate());

    /// <summary>
    /// Empty when the user has no family, so keys for users without a family still have four
    /// segments.
    /// </summary>
    private static string CurrentFamilyId =>
        App.GetService<ICurrentUserService>().GetFamilyId() ?? string.Empty;

    private string GetTodayGameUsageKey() => GetTodayKey("GameUsage");
    private string GetTodayGameUsageKey(string userId) => GetTodayKey("GameUsage", userId: userId);
    private string GetTodayScreenUsageKey() => GetTodayKey("ScreentimeUsage");
    private string GetTodayScreenUsageKey(string userId) => GetTodayKey("ScreentimeUsage", userId: userId);

    private string GetTodayBreakGameTimeUsageKey() => GetTodayKey("BreakGameTimeUsage");
    private string GetTodayBreakGameTimeUsageKey(string userId) => GetTodayKey("BreakGameTimeUsage", userId: userId);
    private string GetTodayBreakTimeUsageKey() => GetTodayKey("BreakTimeUsage");
    private string GetTodayBreakTimeUsageKey(string userId) => GetTodayKey("BreakTimeUsage", userId: userId);

    /// <summary>
    /// App usage keys use "-" instead of "|" because they become file names.
    /// </summary>
    private string GetTodayAppUsagesKey()
    {
        // Starts loading the current user when no id is set; the call is not awaited, so the key
        // is built right after it starts.
        EnsureCurrentUserId();
        return GetTodayKey("AppUsages", "-");
    }

    private static async void EnsureCurrentUserId()
    {
        if (string.IsNullOrEmpty(CurrentUserId))
        {
            await App.GetService<ICurrentUserService>().SetCurrentUser();
        }
    }

    public string GetTodayDate()
    {
        var trustedTime = _trustedTimeProvider.UtcNow;
        // The policy clock's day is used when a clock resolves for the trusted time; otherwise the
        // provider's local Today is used.
        var today = _familyPolicyClockResolver.Resolve(trustedTime)?.GetDay(trustedTime) ?? _dateTimeProvider.Today;
        // The yyyy-MM-dd format makes the day part of every key, so each new day reads as empty
        // until something is saved.
        return today.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Clears only today's key for the current user; keys for earlier days are not touched.
    /// </summary>
    public void ClearGameUsageInfo() =>
        TimeSpanStorageHelper.ClearTimeSpan(GetTodayGameUsageKey());

    public void ClearScreenTimeUsageInfo() =>
        TimeSpanStorageHelper.ClearTimeSpan(GetTodayScreenUsageKey());

    public void ClearBreakGameTimeUsageInfo() =>
        TimeSpanStorageHelper.ClearTimeSpan(GetTodayBreakGameTimeUsageKey());

    public void ClearBreakTimeUsageInfo() =>
        TimeSpanStorageHelper.ClearTimeSpan(GetTodayBreakTimeUsageKey());

    public TimeSpan? LoadGameUsageInfo() =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayGameUsageKey());

    public TimeSpan? LoadScreenTimeUsageInfo() =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayScreenUsageKey());

    public TimeSpan? LoadBreakGameTimeUsageInfo() =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayBreakGameTimeUsageKey());

    public TimeSpan? LoadBreakTimeUsageInfo() =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayBreakTimeUsageKey());

    /// <summary>
    /// Reads the given child's total for today, under the current family id.
    /// </summary>
    public TimeSpan? LoadChildGameUsageInfo(string childUserId) =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayGameUsageKey(childUserId));

    public TimeSpan? LoadChildScreenTimeUsageInfo(string childUserId) =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayScreenUsageKey(childUserId));

    public TimeSpan? LoadChildBreakGameTimeUsageInfo(string childUserId) =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayBreakGameTimeUsageKey(childUserId));

    public TimeSpan? LoadChildBreakTimeUsageInfo(string childUserId) =>
        TimeSpanStorageHelper.LoadTimeSpan(GetTodayBreakTimeUsageKey(childUserId));

    public void SaveGameUsageInfo(TimeSpan timeSpan) =>
        TimeSpanStorageHelper.SaveTimeSpan(GetTodayGameUsageKey(), timeSpan);

    public void SaveScreenTimeUsageInfo(TimeSpan timeSpan) =>
        TimeSpanStorageHelper.SaveTimeSpan(GetTodayScreenUsageKey(), timeSpan);

    public void SaveBreakGameTimeUsageInfo(TimeSpan timeSpan) =>
        TimeSpanStorageHelper.SaveTimeSpan(GetTodayBreakGameTimeUsageKey(), timeSpan);

    public void SaveBreakTimeUsageInfo(TimeSpan timeSpan) =>
        TimeSpanStorageHelper.SaveTimeSpan(GetTodayBreakTimeUsageKey(), timeSpan);

    /// <summary>
    /// Serialization or write errors are logged and not rethrown, so the caller is not told when a
    /// save fails.
    /// </summary>
    public void SaveAppUsagesInfo(SortedDictionary<string, AppUsageDetail> appUsages)
    {
        try
        {
            var jsonData = Core.Helpers.Json.Stringify(appUsages);
            FileStorageHelper.SaveFile(GetAppUsagesFilePath(), jsonData);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
        }
    }

    private string GetAppUsagesFilePath()
    {
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var appFolder = Path.Combine(localAppData, "alritra");
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(appFolder);
        // App usages go to a file named by the day key with "-" separators, under
        // LocalApplicationData\alritra; the folder is created on every call.
        return Path.Combine(appFolder, GetTodayAppUsagesKey() + ".json");
    }

    /// <summary>
    /// Returns an empty dictionary when the file is missing or empty, or when reading or parsing
    /// throws; the exception is logged.
    /// </summary>
    public SortedDictionary<string, AppUsageDetail> LoadAppUsagesInfo()
    {
        var fileName = GetAppUsagesFilePath();
        try
        {
            var appUsagesJson = FileStorageHelper.LoadFile(fileName);
            if (appUsagesJson == null || appUsagesJson == string.Empty)
            {
                return new SortedDictionary<string, AppUsageDetail>();
            }

            var appUsages =
                System.Text.Json.JsonSerializer.Deserialize<SortedDictionary<string, AppUsageDetail>>(appUsagesJson);
            return appUsages!;
        }
        catch (Exception e)
        {
            _logger.LogException(e);
            return new SortedDictionary<string, AppUsageDetail>();
        }
    }

    /// <summary>
    /// Deletes only today's file; files for earlier days stay.
    /// </summary>
    public void ClearAppUsagesInfo() => FileStorageHelper.DeleteFile(GetAppUsagesFilePath());
}
