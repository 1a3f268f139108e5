using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Services.Catalog;

namespace AlriTra.Services;

/// <summary>
/// Keeps the local game catalog current while a user is signed in. The first sync of a session is
/// started by activation; this service repeats it on a fixed interval.
/// </summary>
public sealed class GameCatalogSyncHostedService : PeriodicHostedService
{
    private static readonly TimeSpan SyncInterval = TimeSpan.FromHours(6);

    private readonly IGameCatalogSyncService _gameCatalogSyncService;
    private readonly IAuthService _authService;

    public GameCatalogSyncHostedService(
        IGameCatalogSyncService gameCatalogSyncService,
        IAuthService authService,
        ILoggerService logger)
        : base(SyncInterval, logger)
    {
        _gameCatalogSyncService = gameCatalogSyncService;
        _authService = authService;
    }

    protected override bool ShouldRun() => _authService.GetIsUserAuthenticated();

    protected override Task RunOnceAsync(CancellationToken cancellationToken)
        => _gameCatalogSyncService.SyncAsync(cancellationToken);
}
