/*
 * Decides whether the full-screen limit popup should be shown by merging stored category usage
 * with the limitation statements and asking CategoryLimitationHelper whether any limit is
 * exceeded. Evaluation runs through CheckOverLimit, which is started by StartEvaluation, by
 * Callback and by session unlocks, each time on a fresh read of the settings logs. When some limit
 * is over, the notification service gets a request built from the over-limit rails and activities;
 * otherwise it is told to hide the popup. Locking the session or disposing the instance also hides
 * the popup, and Dispose detaches the static session-switch handler.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO;
using AlriTra.Core.Services.DTO.B2C;

using Microsoft.UI.Dispatching;
using Microsoft.Win32;

namespace AlriTra.Services;

/// <summary>
/// Implements a timer service to track application active time
/// </summary>
public class FullscreenNotificationTimer : IDisposable
{
    private readonly DispatcherQueue _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
    private readonly IDataService _dataService;
    private readonly ILocalSettingsService _localSettingsService;
    private readonly IElapsedTimeBackgroundTask _elapsedTimeBackgroundTask;
    private readonly IFullscreenNotificationService _fullscreenNotificationService;

    private readonly IFullscreenNotificationGateChecker _fullscreenNotificationGateChecker;
    private readonly ICategoriesLimitationRepository _categoriesLimitationRepository;
    private bool disposedValue;

    public FullscreenNotificationTimer(
        IDataService dataService, 
        ILocalSettingsService localSettingsService,
        IElapsedTimeBackgroundTask elapsedTimeBackgroundTask,
        IFullscreenNotificationService fullscreenNotificationService,
        IFullscreenNotificationGateChecker fullscreenNotificationGateChecker,
        ICategoriesLimitationRepository categoriesLimitationRepository
        )
    {
        _dataService = dataService;
        _localSettingsService = localSettingsService;
        _elapsedTimeBackgroundTask = elapsedTimeBackgroundTask;
        _fullscreenNotificationService = fullscreenNotificationService;
        _fullscreenNotificationGateChecker = fullscreenNotificationGateChecker;
        _categoriesLimitationRepository = categoriesLimitationRepository;

        // SystemEvents.SessionSwitch is a static event, so this subscription keeps the instance
        // referenced until Dispose removes the handler.
        SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
    }

    /// <summary>
    /// On unlock the background task's cache is cleared first, so the check reads fresh usage; the
    /// check is not awaited, so the handler returns at once. On lock only the popup is hidden.
    /// </summary>
    private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
    {
        if (e.Reason == SessionSwitchReason.SessionUnlock)
        {
            _elapsedTimeBackgroundTask.ClearCache();
            CheckOverLimit().ConfigureAwait(false);
        }
        else if (e.Reason == SessionSwitchReason.SessionLock)
        {
            DisposePopupWindow();
        }
    }

    public event EventHandler<ElapsedTimeEventArgs>? ElapsedTimeChanged;

    /// <summary>
    /// Runs the evaluation on a thread-pool thread so the caller is not blocked; the returned task
    /// is not observed.
    /// </summary>
    public void StartEvaluation()
    {
        Task.Run(async () => await CheckOverLimit().ConfigureAwait(false));
    }

    private void Callback(ElapsedTimeEventArgs e)
    {
        ApplicationLogger.Debug($"Time uplifted by elapsed time background task. Executing callback {e}");
        // The activity reported by the background task is passed on as the effective category, so
        // it is put ahead of the stored entries during merging.
        Task.Run(() => CheckOverLimit(e.EffectiveActivity));
    }

    /// <summary>
    /// Builds a list of per-category activities and evaluates it: a placeholder for each limited
    /// category, then stored usage and the second log read merged over it, then the optional
    /// effective category, and finally one entry per Id.
    /// </summary>
    private async Task CheckOverLimit(LimitationCategoryActivity? effectiveCategory = null)
    {
        // Check to see if the foreground process (if any) is blocked
        await _fullscreenNotificationGateChecker.CheckCurrentForegroundStatusAsync(true);

        // Get current categories usage
        var userCategoryActivities = (await _localSettingsService
            .GetLogsAsync<List<LimitationCategoryActivity>>(MonitorProcesses.FILE_USER_CATEGORY_ACTIVITIES))?
            .Select(a => a.Replace(UserDataExtensions.ACTIVITIES_PATH))
            .Select(a => a.Clone())
            .ToList();
        // A missing or empty log yields an empty list, so the merge below still runs against the
        // placeholders.
        userCategoryActivities ??= [];

        // Get current categories usage
        var actualUserCategoryActivities = (await _localSettingsService
            .GetLogsAsync<List<LimitationCategoryActivity>>(MonitorProcesses.FILE_USER_CATEGORY_ACTIVITIES, true))?
            .Select(a => a.Replace(UserDataExtensions.ACTIVITIES_PATH))
            .Select(a => a.Clone())
            .ToList() ?? [];

        ApplicationLogger.Log<FullscreenNotificationTimer>($"Base Check - {string.Join(", ", userCategoryActivities.Select(a => $"{a.GetDetailsForCacheOnly()}"))} " +
            $"-> Latatest {effectiveCategory?.GetDetailsForCacheOnly()}" +
            $"-> Actual {string.Join(", ", actualUserCategoryActivities.Select(a => $"{a.GetDetailsForCacheOnly()}"))} ");
        
        // Get limitation statements placeholders
        var categoriesLimitations = await _categoriesLimitationRepository.GetOrCreateCategoriesLimitationStatementsAsync();
        // One empty activity per limitation category, so a limited category with no recorded usage
        // still takes part in the calculation.
        var activities = categoriesLimitations.Select(m => new LimitationCategoryActivity(m.Category)).ToArray();
        
        // Replace the limitation statements with the current usage
        activities = userCategoryActivities.Merge(activities);

        // The preceding `?? []` means this branch is the one taken.
        if (actualUserCategoryActivities is not null)
        {
            activities = actualUserCategoryActivities.Merge(activities);
        }
        else
        {
            actualUserCategoryActivities = [];
        }

        if (effectiveCategory is not null)
        {
            // The effective category is put first because DistinctBy keeps the first item for each
            // Id, so this entry wins over any merged one with the same Id.
            activities = [effectiveCategory.Replace(UserDataExtensions.ACTIVITIES_PATH).Clone(), .. activities];
        }

        activities = activities.DistinctBy(a => a.Id).ToArray();

        ApplicationLogger.Log<FullscreenNotificationTimer>($"After merging - {string.Join(", ", activities.Select(a => a.GetDetailsForCacheOnly()))} ");

        // Check if the current foreground process (if any) is blocked
        await _fullscreenNotificationGateChecker.CheckCurrentForegroundStatusAsync();

        // Check if limit is over is the limitStatements
        var showPopup = Models.CategoryLimitationHelper
            .CalculateLimitation(categoriesLimitations, activities, out var limitype)
            .FirstOrDefault();

        // The first result of CalculateLimitation decides whether a popup is shown; limitype from
        // that call is forwarded in the request.
        if (showPopup is not null)
        {
            // Repeats the same calculation and keeps only the Rails of every over-limit category,
            // which is used to filter activities and is sent in the request.
            var filterByRails = Models.CategoryLimitationHelper.CalculateLimitation(categoriesLimitations, activities, out var overLimitCategories)
            .Select(m => m.Category)
            .Select(c => c.Rails)
            .ToArray();

            // Path replacement is applied before comparing Rails, matching how the merged
            // activities were prepared above.
            var overLimitActivities = actualUserCategoryActivities
                .Where(a => filterByRails.Contains(a.Replace(UserDataExtensions.ACTIVITIES_PATH).Rails))
                .ToArray();

            // Ensure activity is not null so it can accuratelly record evaluated time & log blocked events
            overLimitActivities = overLimitActivities.Length == 0 ? [showPopup.Replace(UserDataExtensions.ACTIVITIES_PATH).Clone()] : overLimitActivities;

            if (overLimitActivities.Length > 1)
            {
                // Moves the activity whose Id equals the effective category to the front. For
                // example [A, B, C] with effective B gives [B, A, C]. FirstOrDefault yields null
                // when none matches, and the Where drops it.
                overLimitActivities = [
                    overLimitActivities.FirstOrDefault(a => a.Id == effectiveCategory?.Id), 
                    .. overLimitActivities.Where(a => a.Id != effectiveCategory?.Id) ]
                    .Where(b => b is not null).ToArray();
            }
           
            await _fullscreenNotificationService.ShowAsync(new FullscreenNotificationRequest(filterByRails, overLimitActivities, limitype));
        }
        else
        {
            // No limit is exceeded, so any visible popup is hidden.
            await _fullscreenNotificationService.HidePopupAsync();
        }
    }
    
    /// <summary>
    /// A safety net to ensure popup is closed when the timer is disposed
    /// </summary>
    private void DisposePopupWindow()
    {
        // The hide task is discarded, so callers on the session-lock path and in Dispose do not
        // wait for it.
        _ = _fullscreenNotificationService.HidePopupAsync();
    }

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue makes a second Dispose call do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                // Detaching from the static event lets the instance be collected and stops unlock
                // re-evaluations.
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                DisposePopupWindow();
            }
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(disposing: true);
    }
}
