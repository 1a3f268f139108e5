using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Models;

namespace AlriTra.Services;

/// <summary>
/// Uploads the signed-in child's per-app totals for today on a fixed interval. A day whose last
/// upload failed is kept and sent again before the current day once the date has moved on.
/// </summary>
public sealed class AppUsageReporter : PeriodicHostedService
{
    /// <summary>
    /// Also the cadence at which the child's overview refreshes while it is open.
    /// </summary>
    public static readonly TimeSpan ReportInterval = TimeSpan.FromMinutes(5);

    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IAuthService _authService;
    private readonly ICurrentUserService _currentUserService;

    private ShareableAppUsageSnapshot? _unsentSnapshot;

    public AppUsageReporter(
        IClientPresenceApiClient clientPresenceApiClient,
        IActiveWindowTrackingService activeWindowTrackingService,
        IAuthService authService,
        ICurrentUserService currentUserService,
        ILoggerService logger)
        : base(ReportInterval, logger)
    {
        _clientPresenceApiClient = clientPresenceApiClient;
        _activeWindowTrackingService = activeWindowTrackingService;
        _authService = authService;
        _currentUserService = currentUserService;
    }

    protected override bool ShouldRun() => _authService.GetIsUserAuthenticated() && _currentUserService.IsChild();

    protected override Task RunOnceAsync(CancellationToken cancellationToken) => ReportAsync(cancellationToken);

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
