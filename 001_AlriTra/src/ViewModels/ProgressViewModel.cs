/*
 * Shows screen-time, game-time and break-timer usage on a progress page and keeps it current. On
 * navigation it shows a loading message and asks the screen and game time services to load limits.
 * It then copies each service's Data into observable properties and subscribes to their update
 * events. Every handler posts its work to the dispatcher queue captured at construction, so
 * property changes happen on that thread. The time-bank flag is recomputed after each screen-time
 * or game-time update.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Contracts.Services;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using System.Threading.Tasks;

using Microsoft.UI.Dispatching;

namespace AlriTra.ViewModels;
public partial class ProgressViewModel : ObservableObject, INavigationAware
{
    private readonly IScreenTimeTrackingService _screenTimeService;
    private readonly IGameTimeTrackingService _gameTimeService;
    private readonly IBreakTimerTrackingService _breakTimerTrackingService;
    private readonly IChildTimeBankOfferCoordinator _childTimeBankOfferCoordinator;
    private readonly IUsageSyncService _usageSyncService;
    private readonly ICurrentUserService _currentUserService;
    protected readonly DispatcherQueue _dispatcherQueue;

    [ObservableProperty]
    TimeUsageData _screenTimeData;

    [ObservableProperty]
    TimeUsageData _gameTimeData;

    [ObservableProperty]
    BreakTimerData _breakTimerData;

    [ObservableProperty]
    bool _isTimeBankActive;

    [ObservableProperty]
    bool _loading = true;

    [ObservableProperty]
    string _text = string.Empty;

    public ProgressViewModel(
        IBreakTimerTrackingService breakTimerService,
        IScreenTimeTrackingService screenTimeService,
        IGameTimeTrackingService gameTimeService,
        IChildTimeBankOfferCoordinator childTimeBankOfferCoordinator,
        IUsageSyncService usageSyncService,
        ICurrentUserService currentUserService)
    {
        // Captured here so that events raised on other threads can post their changes back to the
        // thread that built the view model.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        _screenTimeService = screenTimeService;
        _gameTimeService = gameTimeService;
        _breakTimerTrackingService = breakTimerService;
        _childTimeBankOfferCoordinator = childTimeBankOfferCoordinator;
        _usageSyncService = usageSyncService;
        _currentUserService = currentUserService;
    }

    /// <summary>
    /// Runs synchronously; the Task only lets OnNavigatedTo await it.
    /// </summary>
    Task InitializeData()
    {
        try
        {
            // Reading the current values first fills the page before any update event arrives.
            OnScreenTimeUpdated();
            OnGameTimeUpdated();
            OnBreakTimerUpdated();

            // Removing before adding keeps a single subscription per handler when the page is
            // visited again; removing a handler that was never added does nothing.
            _screenTimeService.TimeUpdated -= OnScreenTimeUpdated;
            _gameTimeService.TimeUpdated -= OnGameTimeUpdated;
            _breakTimerTrackingService.DataUpdated -= OnBreakTimerUpdated;

            _screenTimeService.TimeUpdated += OnScreenTimeUpdated;
            _gameTimeService.TimeUpdated += OnGameTimeUpdated;
            _breakTimerTrackingService.DataUpdated += OnBreakTimerUpdated;
            RefreshStopTimeBankVisibility();
        }
        finally
        {
            // Inside finally so the loading state clears even if a read or subscription throws.
            Loading = false;
            UpdateText(string.Empty);
        }

        return Task.CompletedTask;
    }

    private void RefreshStopTimeBankVisibility()
    {
        // For non-child users the time bank is never shown as active.
        if (!_currentUserService.IsChild())
        {
            IsTimeBankActive = false;
            return;
        }

        // The flag is true if a continuation is active for either game time or screen time.
        IsTimeBankActive = _childTimeBankOfferCoordinator.IsTimeBankContinuationActive("GameTime") ||
            _childTimeBankOfferCoordinator.IsTimeBankContinuationActive("ScreenTime");
    }

    public void OnScreenTimeUpdated()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            // The generated setter raises PropertyChanged only when the value differs, so the
            // explicit call also refreshes bindings when the service returns the same instance
            // with changed contents.
            ScreenTimeData = _screenTimeService.Data;
            OnPropertyChanged(nameof(ScreenTimeData));
            RefreshStopTimeBankVisibility();
        });
    }

    public void OnGameTimeUpdated()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            GameTimeData = _gameTimeService.Data;
            OnPropertyChanged(nameof(GameTimeData));
            RefreshStopTimeBankVisibility();
        });
    }

    /// <summary>
    /// Unlike the other two handlers, this one does not recompute the time-bank flag.
    /// </summary>
    public void OnBreakTimerUpdated()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            BreakTimerData = _breakTimerTrackingService.Data;
            OnPropertyChanged(nameof(BreakTimerData));
        });
    }

    /// <summary>
    /// Declared async void to match INavigationAware, so an exception from GetLimits is caught here
    /// rather than left to the caller.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        Loading = true;
        UpdateText("Collecting progress data...");

        // Limits are loaded one after the other before the first read of Data. If loading fails,
        // the page still shows the data that is already available.
        try
        {
            await _screenTimeService.GetLimits();
            await _gameTimeService.GetLimits();
        }
        catch
        {
        }

        // Runs even when loading the limits failed.
        await InitializeData();
    }

    /// <summary>
    /// Because text changes are queued, the empty text set by InitializeData replaces the loading
    /// message only after earlier queued updates have run.
    /// </summary>
    void UpdateText(string text)
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            Text = text;
            OnPropertyChanged(nameof(Text));
        });
    }

    /// <summary>
    /// Subscriptions stay in place, so the handlers keep updating this instance after the page is
    /// left.
    /// </summary>
    public void OnNavigatedFrom()
    {
    }
}
