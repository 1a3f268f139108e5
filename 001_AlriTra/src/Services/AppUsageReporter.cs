using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Models;
using Microsoft.Extensions.Hosting;

namespace AlriTra.Services;

/// <summary>
/// Uploads the signed-in child's per-app totals for today on a fixed interval. A day whose last
/// upload failed is kept and sent again before the current day once the date has moved on.
/// </summary>
public sealed class AppUsageReporter : BackgroundService
{
    /// <summary>
    /// Also the cadence at which the child's overview refreshes while it is open.
    /// </summary>
    public static readonly TimeSpan ReportInterval = TimeSpan.FromMinutes(5);

    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IAuthService _authService;
    private readonly ICurrentUserService _currentUserService;
    private readonly ILoggerService _logger;

    private ShareableAppUsageSnapshot? _unsentSnapshot;

    public AppUsageReporter(
        IClientPresenceApiClient clientPresenceApiClient,
        IActiveWindowTrackingService activeWindowTrackingService,
        IAuthService authService,
        ICurrentUserService currentUserService,
        ILoggerService logger)
    {
        _clientPresenceApiClient = clientPresenceApiClient;
        _activeWindowTrackingService = activeWindowTrackingService;
        _authService = authService;
        _currentUserService = currentUserService;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(ReportInterval);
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
                    await ReportAsync(stoppingToken);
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

    private async Task ReportAsync(CancellationToken cancellationToken)
    {
        var snapshot = _activeWindowTrackingService.GetShareableAppUsageToday();

        // The totals of the same day grow with each report, so only an earlier day's unsent
        // snapshot needs sending on its own.
        if (_unsentSnapshot is { } unsent && unsent.Day != snapshot.Day)
        {
            if (!await _clientPresenceApiClient.ReportAppUsageAsync(unsent.Day!, unsent.Apps, cancellationToken))
            {
                return;
            }

            _unsentSnapshot = null;
        }

        if (string.IsNullOrEmpty(snapshot.Day) || snapshot.Apps.Count == 0)
        {
            return;
        }

        _unsentSnapshot = await _clientPresenceApiClient.ReportAppUsageAsync(snapshot.Day, snapshot.Apps, cancellationToken)
            ? null
            : snapshot;
    }
}
