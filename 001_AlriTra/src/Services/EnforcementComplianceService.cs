using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Services;

/// <summary>
/// Keeps whether game and screen use are blocked by time-based enforcement. A game block arms the
/// game kill sweep (which closes games only under forced enforcement), and each change of either
/// state is reported as an outcome event.
/// </summary>
public class EnforcementComplianceService : IEnforcementComplianceService
{
    private readonly IGameKillSweepService _gameKillSweepService;
    private readonly IGameTimeWarningsService _gameTimeWarningsService;
    private readonly ITimeRangeChecker _timeRangeChecker;
    private readonly ILoggerService _logger;
    private readonly Dictionary<UsageType, bool> _isBlocked = new();

    public EnforcementComplianceService(
        IGameKillSweepService gameKillSweepService,
        IGameTimeWarningsService gameTimeWarningsService,
        ITimeRangeChecker timeRangeChecker,
        ILoggerService logger)
    {
        _gameKillSweepService = gameKillSweepService;
        _gameTimeWarningsService = gameTimeWarningsService;
        _timeRangeChecker = timeRangeChecker;
        _logger = logger;
    }

    public void UpdateGameCompliance(TimeSpan timeUsed, TimeSpan timeLimit, TimeRange timeRange) =>
        UpdateGameCompliance(IsBlocked(timeUsed, timeLimit, timeRange));

    public void UpdateGameCompliance(bool isBlocked)
    {
        _gameKillSweepService.SetBlocked(isBlocked, _gameTimeWarningsService.Data.IsForceShutDown);
        ReportOutcome(UsageType.Game, isBlocked);
    }

    public void UpdateScreenCompliance(TimeSpan timeUsed, TimeSpan timeLimit, TimeRange timeRange) =>
        UpdateScreenCompliance(IsBlocked(timeUsed, timeLimit, timeRange));

    public void UpdateScreenCompliance(bool isBlocked) => ReportOutcome(UsageType.Screen, isBlocked);

    /// <summary>
    /// Blocked once the limit is used up, or when an allowed-hours range exists and now falls
    /// outside it.
    /// </summary>
    private bool IsBlocked(TimeSpan timeUsed, TimeSpan timeLimit, TimeRange timeRange) =>
        timeUsed >= timeLimit || (timeRange is not null && !_timeRangeChecker.IsTimeInRange(timeRange));

    /// <summary>
    /// Reported only when the state changes, so the trackers' repeated updates send one event per
    /// block and one per release.
    /// </summary>
    private void ReportOutcome(UsageType usageType, bool isBlocked)
    {
        lock (_isBlocked)
        {
            if (_isBlocked.TryGetValue(usageType, out var wasBlocked) && wasBlocked == isBlocked)
            {
                return;
            }

            _isBlocked[usageType] = isBlocked;
        }

        _logger.LogEvent("EnforcementCompliance", new Dictionary<string, string>
        {
            ["UsageType"] = usageType.ToString(),
            ["IsBlocked"] = isBlocked.ToString()
        });
    }
}
