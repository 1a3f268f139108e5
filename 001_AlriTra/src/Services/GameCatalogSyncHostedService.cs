using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Services.Catalog;
using Microsoft.Extensions.Hosting;

namespace AlriTra.Services;

/// <summary>
/// Keeps the local game catalog current while a user is signed in. The first sync of a session is
/// started by activation; this service repeats it on a fixed interval.
/// </summary>
public sealed class GameCatalogSyncHostedService : BackgroundService
{
    private static readonly TimeSpan SyncInterval = TimeSpan.FromHours(6);

    private readonly IGameCatalogSyncService _gameCatalogSyncService;
    private readonly IAuthService _authService;
    private readonly ILoggerService _logger;

    public GameCatalogSyncHostedService(
        IGameCatalogSyncService gameCatalogSyncService,
        IAuthService authService,
        ILoggerService logger)
    {
        _gameCatalogSyncService = gameCatalogSyncService;
        _authService = authService;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(SyncInterval);
        try
        {
            // ConfigureAwait(false) moves the loop off the UI thread the host was started on.
            while (await timer.WaitForNextTickAsync(stoppingToken).ConfigureAwait(false))
            {
                if (!_authService.GetIsUserAuthenticated())
                {
                    continue;
                }

                try
                {
                    await _gameCatalogSyncService.SyncAsync(stoppingToken);
                }
                catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
                {
                    _logger.LogException(ex);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // The host is stopping.
        }
    }
}
