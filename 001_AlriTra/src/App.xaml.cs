using System.IO;

using ApplicationInsights;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Activation;
using AlriTra.Contracts.Services;
using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Models;
using AlriTra.Notifications;
using AlriTra.Services;
using AlriTra.Services.AppData;
using AlriTra.ViewModels;
using AlriTra.Views;
using AlriTra.Core.Exceptions;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppLifecycle;
using Microsoft.UI.Xaml;
using System.Runtime.InteropServices;
using WinUIEx;
using System;
using Microsoft.Windows.ApplicationModel.Resources;
using AlriTra.Core.Events;
using Windows.Storage;

namespace AlriTra;

public partial class App : Application, IDisposable
{
	#region Properties

	public IHost Host
	{
		get;
	}

	public static T GetService<T>()
	   where T : class
	{
		try
		{
			if (Current is not App app)
			{
				throw new InvalidOperationException("The application host has not been initialized.");
			}

			// GetService returns null for an unregistered type, so a missing registration surfaces
			// here as an ArgumentException rather than a null service.
			if (app.Host.Services.GetService(typeof(T)) is not T service)
			{
				throw new ArgumentException($"{typeof(T)} needs to be registered in ConfigureServices within App.xaml.cs.");
			}

			return service;
		}
		catch (Exception ex)
		{
			// The logger is only looked up for a non-logger T, so a failed ILoggerService
			// resolution is rethrown as is and never recurses back into GetService for the logger.
			if ((Current as App)?.Host.Services.GetService(typeof(ILoggerService)) is ILoggerService logger
				&& typeof(T) != typeof(ILoggerService))
			{
				throw logger.LogAndReturnException(ex);
			}
			// A bare throw keeps the original stack trace when no logger can be resolved.
			throw;
		}
	}

	public static UIElement? AppTitlebar
	{ get; set; }

	/// <summary>
	/// Created when the App type is first initialized, before the constructor body runs, so the
	/// window exists before the host is built.
	/// </summary>
	public static WindowEx MainWindow
	{
		get;
	} = new MainWindow();

	#endregion Properties

	public App()
	{

		InitializeComponent();

		// Window persistence storage must be set before any window state is saved or restored; the
		// folder is created first so the storage has somewhere to write.
		var appSettingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlriTra");
		if (!Directory.Exists(appSettingsDir))
		{
			Directory.CreateDirectory(appSettingsDir);
		}
		WindowManager.PersistenceStorage =
			new AlriTra.Helpers.WindowPersistenceStorage(appSettingsDir);

		// The host is built but not started here; hosted services only run after Host.StartAsync
		// in OnLaunched.
		Host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
			.UseContentRoot(AppContext.BaseDirectory)
			.ConfigureServices(ConfigureServices)
			.Build();

		// Notification setup failures are swallowed so that the app still starts without
		// notifications.
		try
		{
			GetService<IAppNotificationService>().Initialize();
		}
		catch (Exception) { }

		UnhandledException += App_UnhandledException;
	}

	/// <summary>
	/// The app's registrations, kept apart from the constructor so that they can be checked without
	/// a window.
	/// </summary>
	internal static void ConfigureServices(HostBuilderContext context, IServiceCollection services)
	{
		// Default Activation Handler
		services.AddTransient<ActivationHandler<LaunchActivatedEventArgs>, DefaultActivationHandler>();

		// Other Activation Handlers
		services.AddTransient<IActivationHandler, AppNotificationActivationHandler>();

		// Services
		services.AddSingleton<IAppNotificationService, AppNotificationService>();
		services.AddSingleton<ILocalSettingsService, LocalSettingsService>();
		services.AddSingleton<IThemeSelectorService, ThemeSelectorService>();
		services.AddSingleton<INavigationViewService, NavigationViewService>();
		services.AddSingleton<IDateTimeProvider, TrustedDateTimeProvider>();
		services.AddSingleton<IFullscreenNotificationService, FullscreenNotificationService>();
		services.AddSingleton<IAuthService, AuthService>();

		services.AddSingleton<IActivationService, ActivationService>();
		services.AddSingleton<IPageService, PageService>();
		services.AddSingleton<INavigationService, NavigationService>();
		services.AddSingleton<IEventAggregatorService, EventAggregatorService>();
		services.AddSingleton<IUserInfoStorageService, UserInfoStorageService>();
		services.AddSingleton<IUsageStorageService, UsageStorageService>();
		services.AddSingleton<IUsageSyncService, UsageSyncService>();

		services.AddSingleton<IApplicationService, ApplicationService>();
		services.AddSingleton<IGameKillSweepService, GameKillSweepService>();
		services.AddSingleton<IEnforcementComplianceService, EnforcementComplianceService>();
		services.AddSingleton<IEnforcementSettingsSyncService, EnforcementSettingsSyncService>();
		services.AddSingleton<TrustedClockTamperMonitor>();
		services.AddSingleton<IWindowsAccountSecurity, WindowsAccountSecurity>();
		services.AddSingleton<ChildAccountSecurityMonitor>();
		services.AddSingleton<TamperEnforcementRecoveryMonitor>();
		services.AddSingleton<IBreakTimerService, BreakTimerService>();
		services.AddSingleton<IFullTrustService, FullTrustService>();
		services.AddSingleton<ISelfEnforcingGameService, SelfEnforcingGameService>();
		// Scoped but resolved from the root provider through GetService, so in practice
		// one instance lives for the life of the host.
		services.AddScoped<IUsageSettingsService, UsageSettingsService>();

		services.AddSingleton<IAppTimerService, AppTimerService>();
		services.AddSingleton<IActiveWindowTrackingService, ActiveWindowTrackingService>();
		services.AddTransient<INetworkInformationService, NetworkInformationService>();
		// Password vault backing store, registered as a concrete type so
		// the encrypted file token storage can consume it directly.
		services.AddSingleton<PasswordVaultTokenStorage>();
		// Registered by factory so the concrete token storage gets the local folder path
		// and the vault storage passed in directly.
		services.AddSingleton(sp => (ITokenStorageService)new AlriTra.Core.Services.EncryptedFileTokenStorage(
			ApplicationData.Current.LocalFolder.Path,
			sp.GetRequiredService<ILoggerService>(),
			sp.GetRequiredService<PasswordVaultTokenStorage>()));
		services.AddScoped(typeof(IDynamicTXTFileService<>), typeof(DynamicTXTFileService<>));
		services.AddSingleton<IGamesService, GamesService>();
		services.AddSingleton<ICustomGameService, CustomGameService>();
		services.AddSingleton<IUntrackedGameService, UntrackedGameService>();
		services.AddSingleton<IExcludedAppsService, ExcludedAppsService>();
		services.AddSingleton<IStartupTaskService, StartupTaskService>();
		services.AddSingleton<IInvitationBadgeService, AlriTra.Core.Services.InvitationBadgeService>();
		services.AddSingleton<INotificationBadgeService, NotificationBadgeService>();
		services.AddSingleton<IInstalledVersionProvider, InstalledVersionProvider>();
		services.AddSingleton<IPowerStateMonitor, PowerStateMonitor>();
		services.AddSingleton<IScheduledInterruptionRuntimeCache, ScheduledInterruptionRuntimeCache>();
		services.AddSingleton<IScheduledInterruptionNotificationCoordinator, ScheduledInterruptionNotificationCoordinator>();
		services.AddSingleton<IScheduledInterruptionEnforcementService, ScheduledInterruptionEnforcementService>();
		services.AddSingleton<IBreakTimerTrackingService, BreakTimerTrackingService>();
		services.AddSingleton<IScreenTimeTrackingService, ScreenTimeTrackingService>();
		services.AddSingleton<IGameTimeTrackingService, GameTimeTrackingService>();
		services.AddSingleton<TimeTrackingLimitsRefreshSubscriber>();
		services.AddSingleton<ActiveFamilyTrackingRefreshSubscriber>();
		// Resolved in OnLaunched so it is subscribed before
		// authentication runs.
		services.AddSingleton<ActiveFamilyDecisionSubscriber>();
		// One instance, shared by the screen time and game time
		// warning services.
		services.AddSingleton<ITimeBankPauseToastNotifier>(provider =>
			new TimeBankPauseToastNotifier(
				provider.GetRequiredService<IAppNotificationService>(),
				logger: provider.GetService<Microsoft.Extensions.Logging.ILogger<TimeBankPauseToastNotifier>>()));
		// Resolved in OnLaunched so it is subscribed early.
		services.AddSingleton<TimeBankPausedNotificationSubscriber>();
		services.AddSingleton<OwningDayRuntimeService>();
		services.AddSingleton<INotificationApiClient, NotificationApiClient>();
		services.AddSingleton<IClientPresenceApiClient, ClientPresenceApiClient>();
		services.AddSingleton<IChildTimeBankOfferCoordinator, ChildTimeBankOfferCoordinator>();
		// TimeProvider.System is registered as an instance, so every consumer shares the
		// same system clock object.
		services.AddSingleton(TimeProvider.System);

		services.AddSingleton<IUiDispatcher, MainWindowUiDispatcher>();
		// One ApprovalCommitQueue instance is exposed both as IApprovalCommitQueue and as
		// a hosted service, so the queue that callers enqueue to is the same one the host
		// runs.
		services.AddSingleton<ApprovalCommitQueue>();
		services.AddSingleton<IApprovalCommitQueue>(provider => provider.GetRequiredService<ApprovalCommitQueue>());
		services.AddHostedService(provider => provider.GetRequiredService<ApprovalCommitQueue>());
		services.AddSingleton<IQuestDataLoader, QuestDataLoader>();
		services.AddSingleton<IQuestInboxCounter, QuestInboxCounter>();
		// Optional dependencies use GetService and may be null; required ones use
		// GetRequiredService and fail resolution if they are missing.
		services.AddSingleton<IScreenTimeWarningsService>(provider =>
			new AlriTra.Services.Warnings.ScreenTimeWarningsService(
				provider.GetRequiredService<IUsageSettingsService>(),
				provider.GetRequiredService<IApplicationService>(),
				provider.GetRequiredService<IAppNotificationService>(),
				provider.GetRequiredService<IFullscreenNotificationService>(),
				provider.GetRequiredService<ICurrentUserService>(),
				provider.GetRequiredService<ITimeRangeChecker>(),
				provider.GetRequiredService<IScheduledInterruptionNotificationCoordinator>(),
				provider.GetService<INotificationApiClient>(), // optional
				provider.GetService<IActiveWindowTrackingService>(), // optional
				provider.GetRequiredService<IChildTimeBankOfferCoordinator>(),
				provider.GetRequiredService<IRequestMoreTimeService>(),
				provider.GetService<ISelfEnforcingGameService>(),
				provider.GetService<ITimeBankPauseToastNotifier>()));
		services.AddSingleton<IGameTimeWarningsService>(provider =>
			new AlriTra.Services.Warnings.GameTimeWarningsService(
				provider.GetRequiredService<IUsageSettingsService>(),
				provider.GetRequiredService<IApplicationService>(),
				provider.GetRequiredService<IAppNotificationService>(),
				provider.GetRequiredService<IFullscreenNotificationService>(),
				provider.GetRequiredService<ICurrentUserService>(),
				provider.GetRequiredService<ITimeRangeChecker>(),
				provider.GetRequiredService<IScheduledInterruptionNotificationCoordinator>(),
				provider.GetService<INotificationApiClient>(), // optional
				provider.GetService<IActiveWindowTrackingService>(), // optional
				provider.GetRequiredService<IChildTimeBankOfferCoordinator>(),
				provider.GetRequiredService<IRequestMoreTimeService>(),
				provider.GetService<ISelfEnforcingGameService>(),
				provider.GetService<ITimeBankPauseToastNotifier>()));

		services.AddSingleton<IGameRepository, GameRepository>();

		services.AddCoreServices();

		services.AddHostedService<GameCatalogSyncHostedService>();
		services.AddHostedService<ClientHeartbeatHostedService>();
		services.AddSingleton<IIdleDetector, IdleDetector>();
		services.AddHostedService<CurrentActivityReporter>();
		services.AddHostedService<AppUsageReporter>();
		services.AddApplicationInsights();

		// Views and ViewModels
		services.AddTransient<WelcomeViewModel>();
		services.AddTransient<WelcomePage>();
		services.AddTransient<RegistrationViewModel>();
		services.AddTransient<RegistrationPage>();
		services.AddTransient<LoginViewModel>();
		services.AddTransient<LoginPage>();
		services.AddTransient<ActiveWindowViewModel>();
		services.AddTransient<AppUsageDetailViewModel>();
		services.AddTransient<AppTrackingViewModel>();
		services.AddTransient<SettingsViewModel>();
		services.AddTransient<SettingsPage>();
		services.AddTransient<WatchProcessesPage>();
		services.AddTransient<FamilyManagementViewModel>();
		services.AddTransient<FamilyManagementPage>();
		services.AddTransient<UsageSettingsDetailViewModel>();
		services.AddTransient<UsageSettingsDetailPage>();
		services.AddTransient<SchedulePresetsViewModel>();
		services.AddTransient<SchedulePresetsPage>();
		services.AddTransient<SchedulePresetEditorViewModel>();
		services.AddTransient<SchedulePresetEditorPage>();
		services.AddTransient<ProgressViewModel>();
		services.AddTransient<ProgressPage>();
		services.AddTransient<ChildOverviewViewModel>();
		services.AddTransient<ChildOverviewPage>();
		services.AddTransient<ShellPage>();
		services.AddTransient<ShellViewModel>();
		services.AddTransient<UsagePage>();
		services.AddTransient<UsageViewModel>();
		services.AddTransient<OverviewPage>();
		services.AddTransient<OverviewViewModel>();
		services.AddTransient<ChildSummaryPage>();
		services.AddTransient<ChildSummaryViewModel>();
		services.AddTransient<ChildSchedulePage>();
		services.AddTransient<ChildScheduleViewModel>();
		services.AddTransient<ChildControlsPage>();
		services.AddTransient<ChildControlsViewModel>();
		services.AddTransient<ParentQuestsPage>();
		services.AddTransient<ParentQuestsViewModel>();
		services.AddTransient<ChildQuestBoardPage>();
		services.AddTransient<ChildQuestBoardViewModel>();
		services.AddTransient<ChildRewardsPage>();
		services.AddTransient<ChildRewardsViewModel>();
		services.AddTransient<QuestComposerPage>();
		services.AddTransient<QuestComposerViewModel>();
		services.AddTransient<ChildQuestProgressPage>();
		services.AddTransient<ChildQuestProgressViewModel>();
		services.AddTransient<ChartSeriesBaseModel>();
		services.AddTransient<ExitViewModel>();
		services.AddTransient<ExitPage>();
		services.AddTransient<LogoutViewModel>();
		services.AddTransient<LogoutPage>();
		services.AddTransient<ActivityLogViewModel>();
		services.AddTransient<ActivityLogPage>();
		services.AddTransient<WeeklyUsageViewModel>();
		services.AddTransient<WeeklyUsagePage>();
		services.AddTransient<ForgotPasswordViewModel>();
		services.AddTransient<ForgotPasswordPage>();
		services.AddTransient<NotificationCenterViewModel>();
		services.AddTransient<NotificationCenterPage>();
		services.AddTransient<RequestMoreTimeViewModel>();
		services.AddTransient<RequestMoreTimePage>();
		services.AddTransient<OnboardingViewModel>();
		services.AddTransient<OnboardingPage>();
		services.AddTransient<ProfileSettingsViewModel>();
		services.AddTransient<ProfileSettingsPage>();
		services.AddTransient<EditMemberProfileViewModel>();
		services.AddTransient<EditMemberProfilePage>();
		services.AddTransient<MyFamiliesViewModel>();
		services.AddTransient<MyFamiliesPage>();
		services.AddTransient<ChildSwitchViewModel>();
		services.AddTransient<ChildSwitchPage>();

		// Configuration
		services.Configure<LocalSettingsOptions>(context.Configuration.GetSection(nameof(LocalSettingsOptions)));
	}

	private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
	{
		GetService<ILoggerService>().LogException(e.Exception);
		// Marking the exception handled keeps the process alive after any unhandled UI-thread
		// exception; it is only logged.
		e.Handled = true;
	}

	private async void OnUnauthorizedAccessEvent(object? sender, UnauthorizedEventArg e)
	{
		var authService = GetService<IAuthService>();
		// Nothing to log out when no user is signed in.
		if (!authService.GetIsUserAuthenticated())
		{
			return;
		}

		// While offline an unauthorized signal is not treated as a
		// session rejection.
		try
		{
			// The three checks below run in order and any one of them can suppress the logout; if
			// a check itself throws, execution falls through to the next check and finally to the
			// logout.
			if (!GetService<IConnectivityMonitor>().IsOnline)
			{
				GetService<ILoggerService>().LogEvent("UnauthorizedEvent_Ignored", new Dictionary<string, string>
				{
					["reason"] = "offline"
				});
				return;
			}
		}
		catch
		{
			// Connectivity probe unavailable: keep the pre-existing behavior rather
			// than failing open into a skipped logout.
		}

		// Unauthorized signals during the post-resume grace period are ignored.
		try
		{
			if (GetService<IPowerStateMonitor>().IsInPostResumeGracePeriod)
			{
				GetService<ILoggerService>().LogEvent("UnauthorizedEvent_Ignored", new Dictionary<string, string>
				{
					["reason"] = "post_resume_grace"
				});
				return;
			}
		}
		catch
		{
			// Power-state monitor unavailable: keep the pre-existing behavior rather
			// than failing open into a skipped logout.
		}

		// A child user is never logged out by an unauthorized signal.
		try
		{
			if (GetService<ICurrentUserService>().IsChild())
			{
				GetService<ILoggerService>().LogEvent("UnauthorizedEvent_Ignored", new Dictionary<string, string>
				{
					["reason"] = "child_user_protected"
				});
				return;
			}
		}
		catch
		{
			// Current user unavailable: keep the pre-existing behavior rather
			// than failing open into a skipped logout.
		}

		// Reached only when the user is authenticated, online, outside the post-resume grace
		// period and not a child, or when a check could not be evaluated.
		await authService.Logout(new LogoutReason(
			LogoutTrigger.ApiUnauthorized, e.Cause));
	}

	/// <summary>
	/// Recovers after the system resumes: resumes window tracking, waits
	/// up to 30 seconds for connectivity, marks the API reachable and
	/// rotates the access token. The resume handler never throws.
	/// </summary>
	private async void OnSystemResumed()
	{
		try
		{
			// Window tracking resumes before any network wait so usage is counted while
			// connectivity is still coming back.
			await GetService<IActiveWindowTrackingService>().ResumeAfterSuspendAsync();

			var logger = GetService<ILoggerService>();
			logger.LogEvent("PostResume_RotationScheduled", (Dictionary<string, string>?)null);

			// The network may not be up yet right after wake.
			var connectivityMonitor = GetService<IConnectivityMonitor>();
			// Polls once a second for at most 30 attempts, so the handler waits about 30 seconds
			// in the worst case before giving up.
			for (var i = 0; i < 30 && !connectivityMonitor.IsOnline; i++)
			{
				await Task.Delay(TimeSpan.FromSeconds(1));
			}
			if (!connectivityMonitor.IsOnline)
			{
				logger.LogEvent(
					"PostResume_RotationSkipped",
					new Dictionary<string, string> { ["reason"] = "still_offline" });
				return;
			}

			try
			{
				// The API is marked reachable before rotation so the token call is not blocked by
				// a health state left over from before the suspend.
				GetService<IApiHealthState>().MarkReachable();
			}
			catch
			{
				// Probe unavailable: keep the pre-existing behavior.
			}

			var tokenService = GetService<ITokenService>();
			var authService = GetService<IAuthService>();
			// Authentication is checked after the wait, because the user may have logged out while
			// waiting.
			if (!authService.GetIsUserAuthenticated())
			{
				return;
			}

			try
			{
				await tokenService.RotateAsync();
				logger.LogEvent("PostResume_RotationSucceeded", (Dictionary<string, string>?)null);
			}
			catch (TransientAuthException transient)
			{
				logger.LogEvent(
					"PostResume_RotationTransient",
					new Dictionary<string, string> { ["error"] = transient.Message });
			}
			catch (UnauthorizedException unauthorized)
			{
				logger.LogException(unauthorized);
			}
		}
		catch (Exception ex)
		{
			try
			{
				GetService<ILoggerService>().LogException(ex);
			}
			catch
			{
				// The resume handler must never throw into the event loop.
			}
		}
	}

	/// <summary>
	/// Flushes the open tracking session before the system suspends.
	/// </summary>
	private void OnSystemSuspending()
	{
		try
		{
			// Blocks synchronously on purpose: the open session must be written before the system
			// suspends, and a fire-and-forget call could be cut off.
			GetService<IActiveWindowTrackingService>()
				.FlushOpenSessionAsync().GetAwaiter().GetResult();
		}
		catch (Exception ex)
		{
			// Never let the suspend handler throw into the power event loop.
			GetService<ILoggerService>().LogException(ex);
		}
	}

	private static void PreLunchedCheck()
	{
		// Prevent Multiple Instance
		var appService = GetService<IApplicationService>();

		// A second instance brings the existing window forward and exits before any launch work
		// runs.
		if (appService.HasExistingProcess())
		{
			appService.SetAsMainWindow();
			appService.ExitApplication();
		}

		// Full-trust components are started on every launch that gets this far.
		GetService<IFullTrustService>().RunFullTrustComponents(null);
	}

	protected async override void OnLaunched(LaunchActivatedEventArgs args)
	{
		try
		{
			PreLunchedCheck();

			base.OnLaunched(args);

			// Hosted services start here, before the subscribers and activation below.
			await Host.StartAsync();

			// Subscribers are resolved right after the host starts so they are listening before
			// activation and authentication publish events; the discarded results only force
			// construction.
			GetService<IEventAggregatorService>().Subscribe(GetService<TimeTrackingLimitsRefreshSubscriber>());
			_ = GetService<ActiveFamilyTrackingRefreshSubscriber>();
			_ = GetService<ActiveFamilyDecisionSubscriber>();
			_ = GetService<TimeBankPausedNotificationSubscriber>();
			_ = GetService<IQuestInboxCounter>();

			await GetService<IActivationService>().ActivateAsync(args);

			var connectivityMonitor = GetService<IConnectivityMonitor>();
			connectivityMonitor.Start();

			var queueProcessor = GetService<IQueueProcessor>();
			queueProcessor.Start();

			var apiHealthState = GetService<IApiHealthState>();
			// The lambda captures apiHealthState, so the same instance is marked reachable on
			// every later reconnect.
			connectivityMonitor.ConnectivityChanged += isOnline =>
			{
				// Connectivity restored: mark the API reachable again.
				if (isOnline)
				{
					apiHealthState.MarkReachable();
				}
			};

			// Subscribe before Start() so no suspend or resume is missed.
			// The monitor is stopped at Dispose.
			var powerMonitor = GetService<IPowerStateMonitor>();
			powerMonitor.Suspending += OnSystemSuspending;
			powerMonitor.Resumed += OnSystemResumed;
			// Start is called after both handlers are attached so no suspend or resume event is
			// missed.
			powerMonitor.Start();

			// Watches for system clock tampering.
			GetService<TrustedClockTamperMonitor>().Start();

			// Unauthorized handling is attached only after connectivity and power monitors exist,
			// since the handler queries both.
			GetService<IHttpClientService>().UnauthorizedEvent += OnUnauthorizedAccessEvent;

			var authService = GetService<IAuthService>();
			if (authService.IsAuthenticated())
			{
				await authService.InvokekAuthentication();
				// Not awaited, so the security check runs alongside the rest of launch and its
				// failures do not reach the catch blocks below.
				GetService<ChildAccountSecurityMonitor>().CheckAndWarnAsync();

				// The cache refresh runs on the thread pool and logs its own errors, because
				// nothing awaits it.
				_ = Task.Run(async () =>
				{
					try
					{
						await GetService<ICacheRefreshService>().RefreshAsync();
					}
					catch (Exception ex)
					{
						GetService<ILoggerService>().LogException(ex);
					}
				});
			}
		}
		catch (UnauthorizedException ex)
		{
			var authService = GetService<IAuthService>();
			await authService.Logout(LogoutReason.From(LogoutTrigger.StartupUnauthorized, ex));
			GetService<ILoggerService>().LogException(ex);
		}
		catch (Exception ex)
		{
			GetService<ILoggerService>().LogException(ex);
		}
	}

	public void Dispose()
	{
		UnhandledException -= App_UnhandledException;

		// Unsubscribing before the monitors stop keeps a late unauthorized event from running the
		// handler during shutdown.
		GetService<IHttpClientService>().UnauthorizedEvent -= OnUnauthorizedAccessEvent;

		var queueProcessor = GetService<IQueueProcessor>();
		queueProcessor.Stop();
		((IDisposable)queueProcessor).Dispose();

		var connectivityMonitor = GetService<IConnectivityMonitor>();
		// The owning-day service is disposed between resolving and stopping the connectivity
		// monitor.
		GetService<OwningDayRuntimeService>().Dispose();
		connectivityMonitor.Stop();
		((IDisposable)connectivityMonitor).Dispose();
		// The power and tamper monitors are wrapped in their own try blocks so a failed resolution
		// there still lets the logger be disposed last.
		try
		{
			var powerMonitor = GetService<IPowerStateMonitor>();
			powerMonitor.Suspending -= OnSystemSuspending;
			powerMonitor.Resumed -= OnSystemResumed;
			powerMonitor.Stop();
			((IDisposable)powerMonitor).Dispose();
		}
		catch
		{
			// Power-state monitor never built (failed launch); nothing to release.
		}
		try
		{
			GetService<TrustedClockTamperMonitor>().Stop();
		}
		catch
		{
			// Tamper monitor never built (failed launch); nothing to release.
		}
		// The logger is disposed last so every step above can still log.
		GetService<ILoggerService>().Dispose();
	}
}
