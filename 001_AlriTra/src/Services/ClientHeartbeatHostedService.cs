using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Services;

/// <summary>
/// Sends the presence heartbeat once a minute while a child is signed in, so the server monitor
/// knows the client is running. The presence client drops the beats while they are suppressed.
/// </summary>
public sealed class ClientHeartbeatHostedService : PeriodicHostedService
{
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(60);

    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly IAuthService _authService;
    private readonly ICurrentUserService _currentUserService;

    public ClientHeartbeatHostedService(
        IClientPresenceApiClient clientPresenceApiClient,
        IAuthService authService,
        ICurrentUserService currentUserService,
        ILoggerService logger)
        : base(HeartbeatInterval, logger)
    {
        _clientPresenceApiClient = clientPresenceApiClient;
        _authService = authService;
        _currentUserService = currentUserService;
    }

    protected override bool ShouldRun() => _authService.GetIsUserAuthenticated() && _currentUserService.IsChild();

    protected override Task RunOnceAsync(CancellationToken cancellationToken)
        => _clientPresenceApiClient.SendHeartbeatAsync(cancellationToken);
}
