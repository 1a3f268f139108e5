using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using Microsoft.Extensions.Hosting;

namespace AlriTra.Services;

/// <summary>
/// Sends the presence heartbeat once a minute while a child is signed in, so the server monitor
/// knows the client is running. The presence client drops the beats while they are suppressed.
/// </summary>
public sealed class ClientHeartbeatHostedService : BackgroundService
{
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(60);

    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly IAuthService _authService;
    private readonly ICurrentUserService _currentUserService;
    private readonly ILoggerService _logger;

    public ClientHeartbeatHostedService(
        IClientPresenceApiClient clientPresenceApiClient,
        IAuthService authService,
        ICurrentUserService currentUserService,
        ILoggerService logger)
    {
        _clientPresenceApiClient = clientPresenceApiClient;
        _authService = authService;
        _currentUserService = currentUserService;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(HeartbeatInterval);
        try
        {
            // ConfigureAwait(false) moves the loop off the UI thread the host was started on.
            while (await timer.WaitForNextTickAsync(stoppingToken).ConfigureAwait(false))
            {
                if (!_authService.GetIsUserAuthenticated() || !_currentUserService.IsChild())
                {
                    continue;
                }

                try
                {
                    await _clientPresenceApiClient.SendHeartbeatAsync(stoppingToken);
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
