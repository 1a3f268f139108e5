/*
 * Builds the application's service graph in one extension method on IServiceCollection. It
 * registers B2C services first, then file-system abstractions, HTTP plumbing, the resilience
 * layer, user and catalog services, usage, time, enforcement, V2 endpoint clients, session sync
 * and game launchers. Nearly every entry is a singleton, so each interface maps to one shared
 * instance per built provider. Two hand-written factories make IHttpClientService a resilient
 * wrapper around the concrete HttpClientService, while the offline queue processor uses that same
 * concrete client directly. The collection is returned so callers can chain further registrations.
 */
using B2C;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Mappers;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models;
using AlriTra.Core.Services;
using AlriTra.Core.Services.Catalog;
using AlriTra.Core.Services.Enforcement;
using AlriTra.Core.Services.Game_launchers;
using AlriTra.Core.Services.Mappers;
using AlriTra.Core.Services.Resilience;
using AlriTra.Core.Services.Time;
using AlriTra.Core.Services.V2;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;
using AlriTra.Core.Helpers.Time;

namespace AlriTra.Core;

/// <summary>
/// Dependency injection setup for AlriTra.Core services
/// This extension method registers all core services with the dependency injection container
/// </summary>
public static class DependencyInjection
{
    /// <summary>
    /// Add all core AlriTra services to the dependency injection container
    /// </summary>
    /// <param name="services">The service collection to add services to</param>
    /// <returns>The service collection for chaining</returns>
    public static IServiceCollection AddCoreServices(this IServiceCollection services)
    {
        // Add B2C services first
        services.AddB2C();

        // Add System.IO.Abstractions for testable file operations
        services.AddSingleton<IFileSystem, FileSystem>();
        // IFile and IDirectory are taken from the registered IFileSystem rather than built
        // separately, so all three share one file system, and replacing the IFileSystem
        // registration redirects both.
        services.AddSingleton<IFile>(provider => provider.GetRequiredService<IFileSystem>().File);
        services.AddSingleton<IDirectory>(provider => provider.GetRequiredService<IFileSystem>().Directory);

        // Register HttpClient with base configuration
        services.AddHttpClient();
        // AddHttpClient above registers the framework's IHttpClientFactory, and HttpClientManager
        // is one shared instance for the whole provider.
        services.AddSingleton<IHttpClientManager, HttpClientManager>();

        // Register token service as singleton to manage access tokens across the application
        services.AddSingleton<ITokenService, TokenService>();

        // Resilience layer (offline-first queue, cache fallback, retry, connectivity monitoring)
        services.AddSingleton<ResilienceOptions>();
        services.AddSingleton<ICacheStore, CacheStore>();
        services.AddSingleton<ICachePartitionService, CachePartitionService>();
        services.AddSingleton<ILandingPageCache, LandingPageCache>();
        services.AddSingleton<IOfflineQueueStore, OfflineQueueStore>();
        services.AddSingleton<IConnectivityMonitor, ConnectivityMonitor>();
        services.AddSingleton<IRetryPolicy, RetryPolicy>();
        services.AddSingleton<IOfflineStatusService, OfflineStatusService>();
        // ApiHealthState has two public constructors, and the container picks the longest one it
        // can satisfy. Because ResilienceOptions is registered above, the cooldown comes from
        // ResilienceOptions.ApiCircuitCooldown, falling back to 15 seconds only if that yields
        // null. As a singleton, its circuit and single-probe gate are shared by every caller, so
        // after a cooldown only one request across the app probes the API.
        services.AddSingleton<IApiHealthState, ApiHealthState>();
        services.AddSingleton<ICacheRefreshService, CacheRefreshService>();

        // The current user service is exposed lazily; IHttpClientService resolves
        // to the resilient wrapper around HttpClientService.
        services.AddSingleton<Lazy<ICurrentUserService>>(provider => new Lazy<ICurrentUserService>(() => provider.GetRequiredService<ICurrentUserService>()));
        // HttpClientService is registered under its concrete type, not an interface. The two
        // factories below therefore share one raw instance, while IHttpClientService consumers get
        // the wrapper.
        services.AddSingleton<HttpClientService>();
        // The factory runs on first resolution, after the provider is built, so dependencies
        // registered further down, such as ITrustedTimeProvider, are available. GetRequiredService
        // throws if a dependency is absent. The last two use GetService, so the wrapper receives
        // null for either one that is not registered. IUserInfoStorageService is not registered in
        // this method.
        services.AddSingleton<IHttpClientService>(provider => new ResilientHttpClientService(
            provider.GetRequiredService<HttpClientService>(),
            provider.GetRequiredService<IRetryPolicy>(),
            provider.GetRequiredService<ICacheStore>(),
            provider.GetRequiredService<IOfflineQueueStore>(),
            provider.GetRequiredService<IConnectivityMonitor>(),
            provider.GetRequiredService<IOfflineStatusService>(),
            provider.GetRequiredService<IApiHealthState>(),
            provider.GetRequiredService<ResilienceOptions>(),
            provider.GetRequiredService<ApplicationInsights.Core.Interfaces.ILoggerService>(),
            provider.GetService<IUserInfoStorageService>(),
            provider.GetService<ITrustedTimeProvider>()));
        // QueueProcessor gets the concrete HttpClientService rather than IHttpClientService, so
        // requests it sends through that client bypass the resilient wrapper. It is handed the
        // same singleton IRetryPolicy, connectivity monitor and offline status used by the
        // wrapper.
        services.AddSingleton<IQueueProcessor>(provider => new QueueProcessor(
            provider.GetRequiredService<IOfflineQueueStore>(),
            provider.GetRequiredService<HttpClientService>(),
            provider.GetRequiredService<IRetryPolicy>(),
            provider.GetRequiredService<IConnectivityMonitor>(),
            provider.GetRequiredService<IOfflineStatusService>(),
            provider.GetRequiredService<ApplicationInsights.Core.Interfaces.ILoggerService>()));
        // The Lazy<ICurrentUserService> registered above resolves this registration only when its
        // Value is first read. A service can therefore take the Lazy in its constructor without
        // forcing CurrentUserService to be built at that moment, even if CurrentUserService
        // depends back on it.
        services.AddSingleton<ICurrentUserService, CurrentUserService>();
        services.AddSingleton<IFamilyService, FamilyService>();
        services.AddSingleton<IFileService, FileService>();
        services.AddSingleton<IUserSessionFileService, UserSessionFileService>();
        
        // Catalog-backed management of the game launchers the solution recognizes.
        services.AddSingleton<ICatalogStore, CatalogStore>();
        services.AddSingleton<IGameCatalogSyncService, GameCatalogSyncService>();
        services.AddSingleton<IGameCatalogReportService, GameCatalogReportService>();
        services.AddSingleton<IAppClassificationService, AppClassificationService>();

        // Usage dashboard services.
        services.AddSingleton<IUsageLimitsService, UsageLimitsService>();
        services.AddSingleton<IUsageService, UsageService>();

        services.AddSingleton<IFamilyUserService, FamilyUserService>();
        // ActivityTrackingService keeps its log list in memory on the instance. As a singleton,
        // every consumer adds to, reads and clears the same list for the life of the provider, and
        // nothing survives a restart.
        services.AddSingleton<IActivityTrackingService, ActivityTrackingService>();
        services.AddSingleton<IProcessService, ProcessService>();

        // Trusted time, time zones and owning-day evaluation.
        services.AddSingleton<ITrustedTimeProvider, TrustedTimeProvider>();
        services.AddSingleton<ITimeZoneIdNormalizer, TimeZoneIdNormalizer>();
        services.AddSingleton<ISystemTimeZoneDetector, SystemTimeZoneDetector>();
        services.AddSingleton<IScheduledInterruptionService, ScheduledInterruptionService>();
        services.AddSingleton<IFamilyPolicyClockResolver, FamilyPolicyClockResolver>();
        services.AddSingleton<ITimeRangeChecker, TimeRangeChecker>();
        services.AddSingleton<IOwningDayEvaluator, OwningDayEvaluator>();
        services.AddSingleton<IOwningDayDecisionEngine, OwningDayDecisionEngine>();
        services.AddSingleton<IOfflineOwningDayStore, OfflineOwningDayStore>();
        services.AddSingleton<IUsageLimitStatusService, UsageLimitStatusService>();

        // Enforcement services.
        services.AddSingleton<IOvernightEnforcementService, OvernightEnforcementService>();
        services.AddSingleton<IOfflineOwningDayRefreshService, OfflineOwningDayRefreshService>();
        services.AddSingleton<IEnforcementStateStore, EnforcementStateStore>();
        services.AddSingleton<IWatchdogSuspendStore, WatchdogSuspendStore>();
        services.AddSingleton<ISupervisionStateStore, SupervisionStateStore>();
        services.AddSingleton<IProcessExecutablePathResolver, ProcessExecutablePathResolver>();
    
        // Register PostRequestService as transient
        services.AddTransient<IPostRequestService, PostRequestService>();

        // V2 endpoint clients.
        services.AddSingleton<IUsageServiceV2, UsageServiceV2>();
        services.AddSingleton<IOverviewServiceV2, OverviewServiceV2>();
        services.AddSingleton<IOverviewSnapshotCoordinator, OverviewSnapshotCoordinator>();
        services.AddSingleton<IOverviewInvalidator, OverviewInvalidator>();
        services.AddSingleton<ISettingsServiceV2, SettingsServiceV2>();
        services.AddSingleton<IUserServiceV2, UserServiceV2>();
        services.AddSingleton<IChildActiveFamilyResolver, ChildActiveFamilyResolver>();
        services.AddSingleton<IFamilyServiceV2, FamilyServiceV2>();
        services.AddSingleton<IFamilyFeaturesService, FamilyFeaturesService>();
        services.AddSingleton<ITimeBankService, TimeBankService>();
        services.AddSingleton<IChoreRewardsService, ChoreRewardsService>();
        services.AddSingleton<ISchedulePresetService, SchedulePresetService>();
        services.AddSingleton<IRequestMoreTimeService, RequestMoreTimeService>();
        services.AddSingleton<IActiveFamilyRequestService, ActiveFamilyRequestService>();
        services.AddSingleton<IInvitationService, InvitationService>();
        services.AddSingleton<ISubscriptionStatusService, SubscriptionStatusService>();
        services.AddSingleton<IUsageLimitsDtoMapper, UsageLimitsDtoMapper>();
        services.AddSingleton<IUsageLimitsProvider, UsageLimitsProvider>();
        services.AddSingleton<IUpdateService, UpdateService>();

        // Tray common data service.
        services.AddSingleton<ICommonDataService, CommonDataService>();

        // Pending-session store and session sync.
        services.AddSingleton<IPendingSessionStore, PendingSessionStore>();
        services.AddSingleton<ISessionSyncService, SessionSyncService>();
        
        // Game launcher services
        services.AddSingleton<ISteamService, SteamService>();
        services.AddSingleton<IEpicGamesService, EpicGamesService>();
        services.AddSingleton<IOriginService, OriginService>();
        services.AddSingleton<IBattleNetService, BattleNetService>();
        services.AddSingleton<IGogGamesService, GogGamesService>();
        services.AddSingleton<IRiotGamesService, RiotGamesService>();
        services.AddSingleton<IGameLauncherService, GameLauncherService>();
        
        // Calling this method twice adds a second descriptor for each service. Single resolutions
        // then use the last one, while IEnumerable resolutions return both.
        return services;
    }
}
