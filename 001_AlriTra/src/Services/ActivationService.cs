/*
 * Runs app startup and manages the per-user initialization that brings up child enforcement.
 * ActivateAsync loads theme and shared data, sets the main window's shell and runs activation
 * handlers. It then settles authentication and navigation before it shows the window and applies
 * startup settings. Once a user is signed in, InitializeMyInformation loads the current user and,
 * for a child, loads limits, syncs usage, starts window tracking and launches background timers
 * and sync. _initializationLock, _isDeactivating, _disposed and the cancellation source are shared
 * by that initialization, DeactivateAsync, ReactivateAfterLogout and Dispose, so a logout or user
 * switch can cancel work in flight and later allow it to start again.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Activation;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Helpers;
using AlriTra.Messages;
using AlriTra.Services.DTO.Notifications;
using AlriTra.Tray.Services.Interfaces;
using AlriTra.Views;
using ApplicationInsights.Core.Interfaces;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Diagnostics;

namespace AlriTra.Services;

public class ActivationService : IActivationService, IDisposable
{
    private readonly ActivationHandler<LaunchActivatedEventArgs> _defaultHandler;
    private readonly ICommonDataService _commonDataService;
    private readonly IEnumerable<IActivationHandler> _activationHandlers;
    private readonly IThemeSelectorService _themeSelectorService;
    private readonly IScreenTimeTrackingService _screenTimeTrackingService;
    private readonly IGameTimeTrackingService _gameTimeTrackingService;
    private readonly IBreakTimerTrackingService _breakTimerTrackingService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IGameRepository _gameRepository;
    private readonly IStartupTaskService _startupTaskService;
    private readonly ISupervisionStateStore _supervisionStateStore;
    private readonly ILoggerService _logger;
    /// <summary>
    /// Both resolvers are called each time child enforcement is brought up, not at construction;
    /// the public constructor binds them to App.GetService, while the internal one lets callers
    /// supply their own.
    /// </summary>
    private readonly Func<IActiveWindowTrackingService> _trackingServiceResolver;
    private readonly Func<IUsageSyncService> _usageSyncServiceResolver;

    private UIElement? _shell = null;
    private readonly object _initializationLock = new();
    /// <summary>
    /// The last run started by InitializeMyInformation; while it is incomplete it is handed to
    /// later callers and awaited by DeactivateAsync.
    /// </summary>
    private Task? _initializationTask;
    /// <summary>
    /// Supplies the token that guards child-enforcement steps. DeactivateAsync and Dispose cancel
    /// it, and each run resets or replaces it.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource = new();
    /// <summary>
    /// Set by DeactivateAsync and Dispose, and cleared only by ReactivateAfterLogout; while set, no
    /// initialization starts and a running one throws OperationCanceledException at its next check.
    /// </summary>
    private bool _isDeactivating;
    private bool _disposed;

    public ActivationService(
        ActivationHandler<LaunchActivatedEventArgs> defaultHandler,
        ICommonDataService commonDataService,
        IEnumerable<IActivationHandler> activationHandlers,
        IThemeSelectorService themeSelectorService,
        IScreenTimeTrackingService screenTimeTrackingService,
        IGameTimeTrackingService gameTimeTrackingService,
        IBreakTimerTrackingService breakTimerTrackingService,
        ICurrentUserService currentUserService,
        IGameRepository gameRepository,
        IStartupTaskService startupTaskService,
        ISupervisionStateStore supervisionStateStore,
        ILoggerService logger)
        : this(
            defaultHandler,
            commonDataService,
            activationHandlers,
            themeSelectorService,
            screenTimeTrackingService,
            gameTimeTrackingService,
            breakTimerTrackingService,
            currentUserService,
            gameRepository,
            startupTaskService,
            supervisionStateStore,
            logger,
            trackingServiceResolver: () => App.GetService<IActiveWindowTrackingService>(),
            usageSyncServiceResolver: () => App.GetService<IUsageSyncService>())
    {
    }

    internal ActivationService(
        ActivationHandler<LaunchActivatedEventArgs> defaultHandler,
        ICommonDataService commonDataService,
        IEnumerable<IActivationHandler> activationHandlers,
        IThemeSelectorService themeSelectorService,
        IScreenTimeTrackingService screenTimeTrackingService,
        IGameTimeTrackingService gameTimeTrackingService,
        IBreakTimerTrackingService breakTimerTrackingService,
        ICurrentUserService currentUserService,
        IGameRepository gameRepository,
        IStartupTaskService startupTaskService,
        ISupervisionStateStore supervisionStateStore,
        ILoggerService logger,
        Func<IActiveWindowTrackingService> trackingServiceResolver,
        Func<IUsageSyncService> usageSyncServiceResolver)
    {
        _defaultHandler = defaultHandler;
        _commonDataService = commonDataService;
        _activationHandlers = activationHandlers;
        _themeSelectorService = themeSelectorService;
        _screenTimeTrackingService = screenTimeTrackingService;
        _gameTimeTrackingService = gameTimeTrackingService;
        _breakTimerTrackingService = breakTimerTrackingService;
        _currentUserService = currentUserService;
        _gameRepository = gameRepository;
        _startupTaskService = startupTaskService;
        _supervisionStateStore = supervisionStateStore;
        _logger = logger;
        _trackingServiceResolver = trackingServiceResolver;
        _usageSyncServiceResolver = usageSyncServiceResolver;
    }

    public async Task ActivateAsync(object activationArgs)
    {
        var startupTimer = Stopwatch.StartNew();
        try
        {
            _logger.LogEvent("AppStartup", new Dictionary<string, string> { { "step", "Begin" } });
            await InitializeAsync();
            await _commonDataService.InitAsync();

            // Set the MainWindow Content.
            if (((Window)App.MainWindow).Content == null)
            {
                // The shell is only built when the window has no content, so a repeated activation
                // keeps the existing one; a null result falls back to an empty Frame.
                _shell = App.GetService<ShellPage>();
                ((Window)App.MainWindow).Content = _shell ?? new Frame();
            }

            // Only after the handlers and the auth flow have chosen the first screen is the window
            // activated below.
            await HandleActivationAsync(activationArgs);
            await HandleAuthenticationAndNavigationAsync();

            ((Window)App.MainWindow).Activate();

            // A failure here still reaches the catch blocks below, which log a failed startup
            // although the window is already visible.
            await StartupAsync();

            startupTimer.Stop();
            // Duration is the elapsed startup time in whole milliseconds, converted to a string
            // because the event properties are string-valued.
            _logger.LogEvent("AppStartup", new Dictionary<string, string> 
            { 
                { "step", "Complete" },
                { "duration", startupTimer.ElapsedMilliseconds.ToString() }
            });
        }
        catch (UnauthorizedException unAuthorizedEx)
        {
            // HandleAuthenticationAndNavigationAsync catches its own UnauthorizedException, so
            // this branch covers one thrown by theme or data initialization, activation handlers
            // or StartupAsync; it logs out and still shows the window.
            var authService = App.GetService<IAuthService>();
            await authService.Logout(LogoutReason.From(LogoutTrigger.StartupUnauthorized, unAuthorizedEx));
            ((Window)App.MainWindow).Activate();

            startupTimer.Stop();
            _logger.LogEvent("AppStartup", new Dictionary<string, string> 
            { 
                { "step", "FailedAuth" },
                { "duration", startupTimer.ElapsedMilliseconds.ToString() }
            });
        }
        catch (Exception ex)
        {
            // Any other failure is logged, and the window is still activated so a failed startup
            // does not leave it hidden.
            _logger.LogException(ex);
            ((Window)App.MainWindow).Activate();

            startupTimer.Stop();
            _logger.LogEvent("AppStartup", new Dictionary<string, string> 
            { 
                { "step", "Failed" },
                { "duration", startupTimer.ElapsedMilliseconds.ToString() },
                { "error", ex.Message }
            });
        }
    }

    /// <summary>
    /// Decides the first screen: a valid or refreshed session loads the user and opens family
    /// management, otherwise the user is logged out. Errors map to screens: a network error keeps
    /// the family view if still authenticated and shows login if not, an UnauthorizedException logs
    /// out, and anything else shows login, including a child-enforcement failure or cancellation
    /// from InitializeMyInformation.
    /// </summary>
    private async Task HandleAuthenticationAndNavigationAsync()
    {
        var authService = App.GetService<IAuthService>();
        var navigationService = App.GetService<INavigationService>();
        var networkService = App.GetService<INetworkInformationService>();


        try
        {
            _logger.LogEvent("StartupFlow", new Dictionary<string, string> 
            { 
                { "step", "AuthCheck" },
                { "isAuthenticated", authService.IsAuthenticated().ToString() },
                { "hasNetwork", networkService.IsInternetAvailable().ToString() }
            });

            // Check authentication
            if (!authService.IsAuthenticated())
            {
                _logger.LogEvent("StartupFlow", new Dictionary<string, string> { { "step", "TokenExpired_AttemptingRefresh" } });

                var tokenService = App.GetService<ITokenService>();
                try
                {
                    // An expired session gets one rotation attempt. A transient failure is only
                    // logged and leaves the decision to the re-check below, while any other
                    // exception from RotateAsync falls to the outer catches.
                    await tokenService.RotateAsync();
                }
                catch (TransientAuthException transientEx)
                {
                    _logger.LogEvent("StartupFlow", new Dictionary<string, string>
                    {
                        { "step", "TokenRefresh_Transient" },
                        { "error", transientEx.Message }
                    });
                }
            }

            // This is checked again after the rotation attempt, so a successful rotation proceeds
            // as signed in.
            if (authService.IsAuthenticated())
            {
                _logger.LogEvent("StartupFlow", new Dictionary<string, string> { { "step", "InitializingUserInfo" } });
                // This is awaited before navigation, so child enforcement is running, or has
                // failed into the catch-all, before any family view opens.
                await InitializeMyInformation();

                _logger.LogEvent("StartupFlow", new Dictionary<string, string> { { "step", "NavigatingToFamily" } });
                await navigationService.NavigateToFamilyManagementViewModelAsync();
            }
            else
            {
                _logger.LogEvent("StartupFlow", new Dictionary<string, string> { { "step", "LoggingOut" } });
                await authService.Logout(new LogoutReason(LogoutTrigger.StartupNotAuthenticated));
            }
        }
        catch (HttpRequestException httpEx)
        {
            _logger.LogEvent("StartupFlow", new Dictionary<string, string> 
            { 
                { "step", "NetworkError" },
                { "error", httpEx.Message },
                { "hasNetwork", networkService.IsInternetAvailable().ToString() }
            });

            // The network error may have been raised after the session became valid, so
            // authentication is read again to choose the family view or the login page.
            if (authService.IsAuthenticated())
            {
                await navigationService.NavigateToFamilyManagementViewModelAsync();
            }
            else
            {
                navigationService.NavigateTo(typeof(ViewModels.LoginViewModel).FullName!, null, true);
            }
        }
        catch (UnauthorizedException unAuthorizedEx)
        {
            _logger.LogEvent("StartupFlow", new Dictionary<string, string> 
            { 
                { "step", "UnauthorizedError" },
                { "error", unAuthorizedEx.Message }
            });

            await authService.Logout(LogoutReason.From(LogoutTrigger.StartupUnauthorized, unAuthorizedEx));
        }
        catch (Exception threadEx)
        {
            _logger.LogException(threadEx);
            _logger.LogEvent("StartupFlow", new Dictionary<string, string> 
            { 
                { "step", "UnknownError" },
                { "error", threadEx.Message }
            });
            navigationService.NavigateTo(typeof(ViewModels.LoginViewModel).FullName!, null, true);
        }
    }

    private async Task HandleActivationAsync(object activationArgs)
    {
        // Try to handle the activation with the registered handlers
        var activationHandler = _activationHandlers.FirstOrDefault(h => h.CanHandle(activationArgs));

        // Only the first registered handler that accepts the arguments runs. The default handler
        // is then checked on its own, so both may run for the same activation.
        if (activationHandler != null)
        {
            await activationHandler.HandleAsync(activationArgs);
        }

        // Default handler will always be the last handler
        if (_defaultHandler.CanHandle(activationArgs))
        {
            await _defaultHandler.HandleAsync(activationArgs);
        }
    }

    private async Task InitializeAsync()
    {
        await _themeSelectorService.InitializeAsync().ConfigureAwait(false);
        await Task.CompletedTask;
    }

    private async Task StartupAsync()
    {
        await _themeSelectorService.SetRequestedThemeAsync();
        await EnableStartupIfFirstLaunch();
        await Task.CompletedTask;
    }

    private async Task EnableStartupIfFirstLaunch()
    {
        try
        {
            // Startup is registered only when it is not already enabled. A failure in either the
            // check or the registration is swallowed, so startup still completes.
            if (!await _startupTaskService.IsStartupEnabledAsync())
            {
                await _startupTaskService.EnableStartupAsync();
            }
        }
        catch
        {
            // Startup task registration is non-critical.
        }
    }

    /// <summary>
    /// Only one run is active at a time: while a run is in progress, every caller receives that
    /// same task, and a new run starts only once the previous one has finished. During deactivation
    /// it returns an already-canceled task instead of starting work.
    /// </summary>
    public Task InitializeMyInformation()
    {
        lock (_initializationLock)
        {
            if (_isDeactivating)
            {
                return Task.FromCanceled(new CancellationToken(canceled: true));
            }

            if (_initializationTask is { IsCompleted: false })
            {
                return _initializationTask;
            }

            // The core method is called while the lock is held, so its synchronous start, up to
            // its first pending await, runs under the lock; Monitor reentrancy lets its own nested
            // lock calls proceed on the same thread.
            _initializationTask = InitializeMyInformationCoreAsync();
            return _initializationTask;
        }
    }

    public void ReactivateAfterLogout()
    {
        lock (_initializationLock)
        {
            if (_disposed)
            {
                return;
            }

            // The cancellation source is left canceled here; the next run's
            // ResetAndGetInitializationToken replaces it.
            _isDeactivating = false;
        }
    }

    /// <summary>
    /// Loads the current user and starts enforcement only for a child account. Cancellation
    /// propagates unchanged, while any other child-setup failure is logged and rethrown wrapped in
    /// ChildEnforcementInitializationException. Readiness telemetry is written only once a child
    /// attempt has begun: for example, a cancellation while limits load records Outcome=Cancelled
    /// with no duration metric.
    /// </summary>
    private async Task InitializeMyInformationCoreAsync()
    {
        var enforcementStopwatch = Stopwatch.StartNew();
        var enforcementOutcome = "Success";
        var isChildAttempt = false;

        try
        {
            // Try to get the current user, this will be used for the whole application
            await _currentUserService.SetCurrentUser();
            // Catches a deactivation that happened while the user was loading, before any
            // child-specific work begins.
            EnsureInitializationActive();

            if (!_currentUserService.IsChild())
            {
                return;
            }

            isChildAttempt = true;
            try
            {
                await InitializeChildEnforcementAsync();
            }
            catch (OperationCanceledException)
            {
                // Rethrown unwrapped so callers can tell cancellation apart from failure.
                throw;
            }
            catch (Exception childEx)
            {
                _logger.LogException(childEx);
                throw new ChildEnforcementInitializationException(
                    "Your account was signed in, but required child protection could not start.",
                    childEx);
            }
        }
        catch (OperationCanceledException)
        {
            enforcementOutcome = "Cancelled";
            throw;
        }
        catch
        {
            // This catches the wrapped child failure and also errors from SetCurrentUser; the
            // latter leave isChildAttempt false, so no readiness event is written.
            enforcementOutcome = "Failed";
            throw;
        }
        finally
        {
            if (isChildAttempt)
            {
                LogChildEnforcementReady(enforcementOutcome, enforcementStopwatch.Elapsed.TotalMilliseconds);
            }
        }
    }

    private void LogChildEnforcementReady(string outcome, double elapsedMilliseconds)
    {
        try
        {
            _logger.LogEvent("ChildEnforcementReady", new Dictionary<string, string>
            {
                { "Outcome", outcome }
            });

            // The duration metric is recorded only for Success; Cancelled and Failed outcomes send
            // just the event.
            if (outcome == "Success")
            {
                _logger.LogMetric("ChildEnforcementReady.DurationMs", elapsedMilliseconds);
            }
        }
        catch
        {
            // Telemetry must not affect child enforcement readiness.
        }
    }

    /// <summary>
    /// Brings up enforcement in a fixed order: record supervision state, load screen and game
    /// limits, copy usage to the local store, start window tracking and its timer, then launch
    /// background sync and the timers. A state check follows each awaited step, so a deactivation
    /// stops the sequence at the next step boundary.
    /// </summary>
    private async Task InitializeChildEnforcementAsync()
    {
        // This runs before the token exists, so it is checked only against the disposed and
        // deactivating flags.
        RunIfInitializationActive(() => _supervisionStateStore.Activate(new SupervisionState
        {
            WindowsUserName = Environment.UserName,
            ActivatedAtUtc = DateTime.UtcNow
        }));

        var cancellationToken = ResetAndGetInitializationToken();

        // WaitAsync stops waiting when the token is canceled but does not stop the underlying
        // operation, which may still finish afterwards.
        await _screenTimeTrackingService.GetLimits().WaitAsync(cancellationToken);
        EnsureInitializationActive(cancellationToken);
        await _gameTimeTrackingService.GetLimits().WaitAsync(cancellationToken);
        EnsureInitializationActive(cancellationToken);
        await _usageSyncServiceResolver().SyncUsageToLocalStore().WaitAsync(cancellationToken);
        EnsureInitializationActive(cancellationToken);

        // The user id is read before tracking starts and is then passed to the timer handler.
        var userId = _currentUserService.GetTrackingUserId();
        var trackingService = _trackingServiceResolver();
        await trackingService.StartAsync(cancellationToken);
        try
        {
            EnsureInitializationActive(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // A canceled run stops the tracker it just started; passing CancellationToken.None
            // keeps the already-canceled token from cutting the stop short.
            await trackingService.StopAsync(CancellationToken.None);
            throw;
        }

        await trackingService.HandleTrackingTimer(cancellationToken, userId);
        try
        {
            EnsureInitializationActive(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            await trackingService.StopAsync(CancellationToken.None);
            throw;
        }

        // Everything in this block runs under the lock after a final token check. DeactivateAsync
        // and Dispose set their flags under the same lock, so they cannot do so while these tasks
        // and timers are starting.
        RunIfInitializationActive(() =>
        {
            // Post-enforcement background sync work. Intentionally not awaited - failures are logged.
            _ = Task.Run(async () =>
            {
                try
                {
                    // Each service is resolved inside its own task, so a resolution failure is
                    // logged there instead of reaching initialization.
                    await App.GetService<ISessionSyncService>().SyncSessions(true);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            });

            _ = Task.Run(async () =>
            {
                try
                {
                    await App.GetService<AlriTra.Core.Services.Catalog.IGameCatalogSyncService>()
                        .SyncAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            });

            _screenTimeTrackingService.StartTimeUpdates();
            _gameTimeTrackingService.StartTimeUpdates();
            App.GetService<OwningDayRuntimeService>().Start();
            _breakTimerTrackingService.RunBreakTimer();

            App.GetService<TamperEnforcementRecoveryMonitor>().ScheduleRecoveryCheck();
        }, cancellationToken);
    }

    /// <summary>
    /// The check and the source swap happen together under the lock. TryReset fails once a source
    /// has been canceled, for example by a logout's DeactivateAsync; the old source is then
    /// disposed and a new one supplies this run's token.
    /// </summary>
    private CancellationToken ResetAndGetInitializationToken()
    {
        CancellationToken cancellationToken;
        lock (_initializationLock)
        {
            cancellationToken = default;
            // A default token carries no cancellation, so this only tests the disposed and
            // deactivating flags.
            ThrowIfInitializationInactive(cancellationToken);
            if (!cancellationTokenSource.TryReset())
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = new CancellationTokenSource();
            }

            cancellationToken = cancellationTokenSource.Token;
        }

        return cancellationToken;
    }

    private void EnsureInitializationActive(CancellationToken cancellationToken = default)
    {
        lock (_initializationLock)
        {
            ThrowIfInitializationInactive(cancellationToken);
        }
    }

    /// <summary>
    /// The action runs while the lock is held, so the flags cannot change during it.
    /// </summary>
    private void RunIfInitializationActive(Action action, CancellationToken cancellationToken = default)
    {
        lock (_initializationLock)
        {
            ThrowIfInitializationInactive(cancellationToken);
            action();
        }
    }

    /// <summary>
    /// Every caller holds _initializationLock, so the flags are read consistently with their
    /// writers.
    /// </summary>
    private void ThrowIfInitializationInactive(CancellationToken cancellationToken = default)
    {
        if (_disposed || _isDeactivating || cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException(cancellationToken);
        }
    }

    /// <summary>
    /// Cancels in-flight initialization and waits for it to finish.
    /// </summary>
    public async Task DeactivateAsync()
    {
        Task? initializationTask;
        CancellationTokenSource initializationCts;
        lock (_initializationLock)
        {
            _isDeactivating = true;
            // The flag is set and the source captured together under the lock. Cancel and the wait
            // happen outside it, because the initialization's own checks take this lock.
            initializationCts = cancellationTokenSource;
            // A completed task is not awaited, so a finished run's earlier failure is not logged
            // again here.
            initializationTask = _initializationTask is { IsCompleted: false }
                ? _initializationTask
                : null;
        }

        try
        {
            // If Dispose already ran, this source is disposed and Cancel throws
            // ObjectDisposedException, which the catch logs.
            initializationCts.Cancel();
        }
        catch (Exception ex)
        {
            // Cancellation is usually cooperative; keep logout/switch responsive if a custom token throws rather than stranding deactivation.
            _logger.LogException(ex);
        }

        if (initializationTask is not null)
        {
            try
            {
                await initializationTask;
            }
            catch (OperationCanceledException)
            {
                // Expected for cancelled initialization after logout/switch.
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Calling this more than once has no further effect. It also sets the deactivating flag, so
    /// later InitializeMyInformation calls return a canceled task and ReactivateAfterLogout cannot
    /// clear the flag.
    /// </summary>
    public void Dispose()
    {
        lock (_initializationLock)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _isDeactivating = true;
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }
}
