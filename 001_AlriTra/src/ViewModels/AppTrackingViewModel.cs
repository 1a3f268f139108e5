/*
 * Keeps two UI-bound lists of applications, tracked and untracked, in step with the usage data the
 * active-window tracking service reports. Every refresh runs the same sequence on the dispatcher
 * thread: reload Apps, sync TrackedApps, sync UntrackedApps from the apps left over, then move the
 * active item to the front. A refresh can come from the service's window-change event, from a
 * repeating timer once the user is authenticated, or from a change to the search text or filter
 * mode. When a user tracks or untracks an item, the item's callbacks update the service and move
 * that item between the two lists. Dispose detaches the handlers and stops the timer.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Microsoft.UI.Dispatching;
using ApplicationInsights.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Helpers.Extensions;
using AlriTra.Models;
using Timer = System.Timers.Timer;

namespace AlriTra.ViewModels;

public partial class AppTrackingViewModel : ObservableObject, IDisposable
{
    private readonly IGameRepository _gameRepository;
    private readonly IActiveWindowTrackingService _trackingService;
    private readonly IAuthService _authService;
    private readonly IUsageSettingsService _settingsService;
    private readonly ILoggerService _logger;
    private readonly DispatcherQueue _dispatcherQueue;
    /// <summary>
    /// Null until SetRefreshTimer first starts it, and set back to null when that method is called
    /// with cancel set.
    /// </summary>
    private Timer? _refreshTimer;
    private readonly CancellationTokenSource _cts = new();
    private readonly object _syncLock = new();
    /// <summary>
    /// Set to 1 while a timer-driven refresh is queued or running and to 0 otherwise, so at most
    /// one timer refresh is pending on the dispatcher at a time.
    /// </summary>
    private int _refreshQueued;
    /// <summary>
    /// An untracked app with no tracked time is listed only once its total usage reaches this
    /// duration.
    /// </summary>
    private static readonly TimeSpan MinimumVisibleDuration = TimeSpan.FromSeconds(30);
    private static readonly Regex GuidLikeNameRegex = new(@"^[{(]?[0-9a-f]{8}([-][0-9a-f]{4}){3}[-][0-9a-f]{12}[)}]?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// Window titles ending in a document or archive extension, optionally followed by a second
    /// extension, count as noise, e.g. "notes.txt", "report.docx" or "data.json.bak".
    /// </summary>
    private static readonly Regex FileNameLikeWindowRegex = new(@"\.(txt|cs|json|xml|log|md|pdf|docx?|xlsx?|gif|gz|go)(\.[a-z]+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Provides access to the latest application usage data, mapping application names to their corresponding
    /// usage details.
    /// </summary>
    /// <remarks>Use this property to retrieve up-to-date information about application usage. The returned
    /// dictionary reflects the current state and may be empty if no usage data is available. This property is
    /// read-only and cannot be modified directly.</remarks>
    public Dictionary<string, AppUsageDetail> Apps { get; private set; } = [];

    /// <summary>
    /// Gets the collection of available tracking filter options for application usage filtering.
    /// </summary>
    public IReadOnlyList<AppTrackingFilterOption> FilterOptions { get; } =
    [
        new AppTrackingFilterOption { Mode = AppTrackingFilterMode.Relevant, Label = "Relevant" },
        new AppTrackingFilterOption { Mode = AppTrackingFilterMode.GamesOnly, Label = "Games only" },
        new AppTrackingFilterOption { Mode = AppTrackingFilterMode.All, Label = "All apps" }
    ];

    /// <summary>
    /// Both lists are changed only on the dispatcher thread, under _syncLock.
    /// </summary>
    public ObservableCollection<AppUsageDetailViewModel> UntrackedApps { get; } = [];
    public ObservableCollection<AppUsageDetailViewModel> TrackedApps { get; } = [];

    [ObservableProperty]
    private string _activeWindowName = string.Empty;

    private string _searchQuery = string.Empty;

    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            // SetProperty returns false when the value is unchanged, so setting the same query
            // again does not queue a rebuild.
            if (SetProperty(ref _searchQuery, value))
            {
                RefreshCollections();
            }
        }
    }

    private AppTrackingFilterMode _selectedFilterMode = AppTrackingFilterMode.Relevant;

    public AppTrackingFilterMode SelectedFilterMode
    {
        get => _selectedFilterMode;
        set
        {
            // Guarding on equality avoids a redundant settings write and rebuild when the view
            // reassigns the same mode.
            if (_selectedFilterMode == value)
            {
                return;
            }

            _selectedFilterMode = value;
            // The mode is saved as its integer value and read back by GetSavedFilterMode when the
            // view model is next constructed.
            _settingsService.SetSettingsInt("AppTrackingFilterMode", (int)value);
            OnPropertyChanged(nameof(SelectedFilterMode));
            RefreshCollections();
        }
    }

    public AppTrackingViewModel(
        IGameRepository gameRepository,
        IActiveWindowTrackingService trackingService,
        IAuthService authService,
        IUsageSettingsService settingsService,
        ILoggerService logger)
    {
        _gameRepository = gameRepository;
        _trackingService = trackingService;
        _authService = authService;
        _settingsService = settingsService;
        _logger = logger;
        // Captures the constructing thread's queue, and every refresh is enqueued onto it, so the
        // ObservableCollections are changed on that thread even when the service raises its event
        // on another thread.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();

        _trackingService.ActiveWindowChanged += OnActiveWindowChanged;
        // The field is assigned directly rather than through the property, so loading the saved
        // mode neither writes it back nor queues a refresh, and the first build below already uses
        // it.
        _selectedFilterMode = GetSavedFilterMode();
        InitializeApps();
    }

    private void InitializeApps()
    {
        // The order matters: UpdateUntrackedApps excludes the names already in TrackedApps, so
        // tracked apps must be synced first.
        SettApps();
        UpdateTrackedApps();
        UpdateUntrackedApps();
    }

    /// <summary>
    /// Sets the current application usage data in a thread-safe manner.
    /// </summary>
    /// <remarks>This method acquires a lock to ensure that the application usage information is updated
    /// atomically.</remarks>
    private void SettApps()
    {
        // _syncLock is a Monitor lock, which is re-entrant, so callers that already hold it can
        // call this method and the Update methods without blocking.
        lock (_syncLock)
        {
            Apps = _trackingService.GetAppDetailsList();
        }
    }

    public void Dispose()
    {
        _trackingService.ActiveWindowChanged -= OnActiveWindowChanged;

        // Items in either list hold references to OnAppTracked and OnAppUntracked, so every item
        // is detached to stop callbacks into a disposed instance.
        foreach (var app in TrackedApps.Concat(UntrackedApps))
        {
            app.DetachHandlers(OnAppTracked, OnAppUntracked);
        }

        _cts.Cancel();
        _refreshTimer?.Stop();
        _refreshTimer?.Dispose();
    }

    private void OnActiveWindowChanged(string processName)
    {
        try
        {
            // The bool returned by TryEnqueue is discarded, so if the queue does not accept the
            // work, this window change causes no update.
            _ = _dispatcherQueue.TryEnqueue(() =>
            {
                try
                {
                    ActiveWindowName = processName;

                    lock (_syncLock)
                    {
                        SettApps();
                        UpdateTrackedApps();
                        UpdateUntrackedApps();
                    }

                    // Called after the lock block; UpdateActiveApp takes the lock itself.
                    UpdateActiveApp();
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            });
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private void UpdateActiveApp()
    {
        lock (_syncLock)
        {
            PromoteActiveItem(TrackedApps);
            PromoteActiveItem(UntrackedApps);
        }
    }

    private void PromoteActiveItem(ObservableCollection<AppUsageDetailViewModel> collection)
    {
        // Promote is an extension method; it is given the IsActive flag that UpdateFromApps sets
        // on each item.
        collection.Promote(x => x.IsActive);
        OnPropertyChanged(nameof(collection));
    }

    /// <summary>
    /// Call with cancel set to true to stop and release the timer and clear the pending flag;
    /// otherwise a new timer is started unless one is already enabled.
    /// </summary>
    public void SetRefreshTimer(bool cancel = false)
    {
        if (cancel)
        {
            _refreshTimer?.Stop();
            _refreshTimer?.Dispose();
            _refreshTimer = null;
            Interlocked.Exchange(ref _refreshQueued, 0);
            return;
        }
        else if (_refreshTimer is { Enabled: true })
        {
            return;
        }

        _refreshTimer?.Dispose();
        // AutoReset makes it fire every 1010 milliseconds until it is stopped.
        _refreshTimer = new Timer(1010);
        _refreshTimer.Elapsed += (sender, e) => RefreshDataLoop();
        _refreshTimer.AutoReset = true;
        _refreshTimer.Start();
    }

    /// <summary>
    /// Callback method that triggers a refresh of the data loop.
    /// </summary>
    private void RefreshDataLoop()
    {
        // Exchange writes 1 and returns the old value: a non-zero result means a refresh is
        // already queued, so this tick is dropped. Unauthenticated ticks return before the flag is
        // set.
        if (!_authService.GetIsUserAuthenticated() || Interlocked.Exchange(ref _refreshQueued, 1) != 0)
        {
            return;
        }

        try
        {
            if (!_dispatcherQueue.TryEnqueue(() =>
            {
                try
                {
                    lock (_syncLock)
                    {
                        SettApps();
                        UpdateTrackedApps();
                        UpdateUntrackedApps();
                        UpdateActiveApp();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
                finally
                {
                    // Cleared in finally so that a refresh that throws does not block every later
                    // tick.
                    _ = Interlocked.Exchange(ref _refreshQueued, 0);
                }
            }))
            {
                // TryEnqueue returned false and the lambda will never run, so the flag is cleared
                // here instead of in its finally block.
                _ = Interlocked.Exchange(ref _refreshQueued, 0);
            }
        }
        catch (Exception ex)
        {
            _ = Interlocked.Exchange(ref _refreshQueued, 0);
            _logger.LogException(ex);
        }
    }

    private void RefreshCollections()
    {
        _ = _dispatcherQueue.TryEnqueue(() =>
        {
            try
            {
                lock (_syncLock)
                {
                    SettApps();
                    UpdateTrackedApps();
                    UpdateUntrackedApps();
                    UpdateActiveApp();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        });
    }

    /// <summary>
    /// Reconciles collection with keys, matching names case-insensitively. For example, with [A, B]
    /// shown and keys {b, C}: A goes to removeAction, B is updated in place, and C is created and
    /// added.
    /// </summary>
    private void SyncCollections(
        ObservableCollection<AppUsageDetailViewModel> collection,
        IEnumerable<string> keys,
        Action<AppUsageDetailViewModel> removeAction,
        bool track = false)
    {
        var keySet = new HashSet<string>(keys, StringComparer.OrdinalIgnoreCase);

        // Iterating backwards keeps the unvisited indexes valid while removeAction takes items out
        // of the collection.
        for (var i = collection.Count - 1; i >= 0; i--)
        {
            var item = collection[i];
            if (!keySet.Contains(item.AppName))
            {
                removeAction(item);
                continue;
            }

            UpdateAppInformation(item);
            // Names left in keySet after the loop have no item yet, so each of them gets a new
            // view model.
            _ = keySet.Remove(item.AppName);
        }

        foreach (var key in keySet)
        {
            HandleTrackingStatusApp(collection, key, track);
        }
    }

    private void UpdateTrackedApps()
    {
        lock (_syncLock)
        {
            var keys = GetTrackedAppsList();
            // For tracked items, removeAction is RemoveTrackedApp, which moves the item into
            // UntrackedApps. The following UpdateUntrackedApps pass then keeps it there or drops
            // it.
            SyncCollections(TrackedApps, keys, RemoveTrackedApp, true);
        }
    }

    private void UpdateUntrackedApps()
    {
        lock (_syncLock)
        {
            // Candidate names are every app in Apps that is not already shown as tracked and that
            // passes the filter for untracked candidates.
            var keys = Apps.Keys
                .Except(TrackedApps.Select(x => x.AppName), StringComparer.OrdinalIgnoreCase)
                .Where(key => ShouldDisplayApp(key, isTrackedCandidate: false));
            SyncCollections(UntrackedApps, keys, RemoveUntrackedApp);
        }
    }

    private void HandleTrackingStatusApp(ObservableCollection<AppUsageDetailViewModel> collection, string appName, bool track)
    {
        var viewModel = CreateAppUsageDetailViewModel(appName, track);
        collection.Add(viewModel);
    }

    private void UpdateAppInformation(AppUsageDetailViewModel app)
    {
        app.UpdateFromApps(Apps, _trackingService.GetCurrentApp());
    }

    private List<string> GetTrackedAppsList()
    {
        // Tracked apps are listed with the largest TotalDuration first. This order only affects
        // items that are added; existing items keep their positions.
        return [.. Apps.Where(x => x.Value.IsTracked).Select(x => x.Key).Where(key => ShouldDisplayApp(key, isTrackedCandidate: true)).OrderByDescending(x => Apps.TryGetValue(x, out var detail) ? detail.TotalDuration : TimeSpan.Zero)];
    }

    /// <summary>
    /// Checks run in this order: blank names, search text, current app, noise titles, unknown apps,
    /// and then the filter mode. The current app is therefore shown even when its title looks like
    /// noise, but only if it matches the search.
    /// </summary>
    private bool ShouldDisplayApp(string appName, bool isTrackedCandidate)
    {
        if (string.IsNullOrWhiteSpace(appName))
        {
            return false;
        }

        if (!string.IsNullOrWhiteSpace(SearchQuery) && !appName.Contains(SearchQuery, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        var currentApp = _trackingService.GetCurrentApp();
        if (appName.Equals(currentApp, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (LooksLikeNoiseWindow(appName))
        {
            return false;
        }

        if (!Apps.TryGetValue(appName, out var detail))
        {
            return false;
        }

        if (SelectedFilterMode == AppTrackingFilterMode.All)
        {
            return true;
        }

        // Tracked candidates bypass the duration threshold in Relevant and GamesOnly modes.
        if (isTrackedCandidate)
        {
            return true;
        }

        if (SelectedFilterMode == AppTrackingFilterMode.GamesOnly)
        {
            // GamesOnly applies this rule only to untracked candidates: they need IsTracked set on
            // their detail as well as enough usage.
            return detail.IsTracked && MeetsVisibilityThreshold(detail);
        }

        return MeetsVisibilityThreshold(detail);
    }

    private static bool MeetsVisibilityThreshold(AppUsageDetail app)
    {
        // For example, an app with 20 seconds of total time and no tracked time is hidden, and the
        // same app at 45 seconds is shown.
        return app.TrackedDuration > TimeSpan.Zero || app.TotalDuration >= MinimumVisibleDuration;
    }

    private static bool LooksLikeNoiseWindow(string appName)
    {
        if (GuidLikeNameRegex.IsMatch(appName))
        {
            return true;
        }

        if (FileNameLikeWindowRegex.IsMatch(appName))
        {
            return true;
        }

        return appName.Equals("Run", StringComparison.OrdinalIgnoreCase)
               || appName.StartsWith("WinAppRuntime", StringComparison.OrdinalIgnoreCase)
               || appName.Equals("Win64", StringComparison.OrdinalIgnoreCase)
               || appName.Contains("Dialog", StringComparison.OrdinalIgnoreCase);
    }

    private AppTrackingFilterMode GetSavedFilterMode()
    {
        var savedMode = _settingsService.GetSettingsInt("AppTrackingFilterMode", (int)AppTrackingFilterMode.Relevant);
        // A saved integer outside the enum's defined values falls back to Relevant, so an
        // unexpected stored value cannot select a mode that does not exist.
        return Enum.IsDefined(typeof(AppTrackingFilterMode), savedMode)
            ? (AppTrackingFilterMode)savedMode
            : AppTrackingFilterMode.Relevant;
    }

    private void RemoveTrackedApp(AppUsageDetailViewModel app)
    {
        // Handlers are detached before the item is moved, and reattached once its tracked flag
        // is cleared.
        app.DetachHandlers(OnAppTracked, OnAppUntracked);
        _ = TrackedApps.Remove(app);
        app.IsTracked = false;
        app.AttachHandlers(OnAppTracked, OnAppUntracked);
        // The item is not discarded: it is moved to the untracked list with its flag cleared.
        UntrackedApps.Add(app);

        NotifyCollectionChanges();
    }

    private void RemoveUntrackedApp(AppUsageDetailViewModel app)
    {
        // Handlers are detached before the item is dropped so that it holds no callbacks into this
        // instance.
        app.DetachHandlers(OnAppTracked, OnAppUntracked);
        _ = UntrackedApps.Remove(app);

        NotifyCollectionChanges();
    }

    private void OnAppTracked(string appName)
    {
        // The service is updated before the list lookup, so the tracked status is saved even when
        // no matching item is shown in UntrackedApps.
        _trackingService.InvalidateClassificationCache();

        _trackingService.SetAppTrackedStatus(appName, true);

        // The name is matched case-insensitively because AppName is stored title-cased.
        var selectedApp = UntrackedApps.FirstOrDefault(a => a.AppName.Equals(appName, StringComparison.OrdinalIgnoreCase));
        if (selectedApp is null)
        {
            return;
        }

        _ = UntrackedApps.Remove(selectedApp);

        selectedApp.DetachHandlers(OnAppTracked, OnAppUntracked);

        // As in RemoveTrackedApp, the flag is changed while the handlers are detached, then they
        // are reattached.
        selectedApp.IsTracked = true;

        selectedApp.AttachHandlers(OnAppTracked, OnAppUntracked);

        TrackedApps.Add(selectedApp);

        NotifyCollectionChanges();
    }

    private void OnAppUntracked(string appName)
    {
        // Mirrors OnAppTracked: the status is saved first, then the item, if shown, is moved from
        // TrackedApps to UntrackedApps.
        _trackingService.InvalidateClassificationCache();

        _trackingService.SetAppTrackedStatus(appName, false);

        var selectedApp = TrackedApps.FirstOrDefault(a => a.AppName.Equals(appName, StringComparison.OrdinalIgnoreCase));
        if (selectedApp is null)
        {
            return;
        }

        _ = TrackedApps.Remove(selectedApp);

        selectedApp.DetachHandlers(OnAppTracked, OnAppUntracked);

        selectedApp.IsTracked = false;

        selectedApp.AttachHandlers(OnAppTracked, OnAppUntracked);

        UntrackedApps.Add(selectedApp);

        NotifyCollectionChanges();
    }

    /// <summary>
    /// Raises change notifications for both list properties together, because every move alters
    /// both lists.
    /// </summary>
    private void NotifyCollectionChanges()
    {
        OnPropertyChanged(nameof(TrackedApps));
        OnPropertyChanged(nameof(UntrackedApps));
    }

    /// <summary>
    /// Creates an <see cref="AppUsageDetailViewModel"/> for the specified application and tracking status.
    /// </summary>
    private AppUsageDetailViewModel CreateAppUsageDetailViewModel(string appName, bool isTracked)
    {
        var viewModel = new AppUsageDetailViewModel(_gameRepository)
        {
            AppName = appName.ToTitleCase(),
            IsTracked = isTracked
        };

        // The new item is filled from the current Apps data before its handlers are attached and
        // before it is added to a list.
        viewModel.UpdateFromApps(Apps, _trackingService.GetCurrentApp());

        viewModel.AttachHandlers(OnAppTracked, OnAppUntracked);

        return viewModel;
    }
}
