/*
 * Decides whether screen-time enforcement should wait because an allowlisted game enforces its own
 * limits. A game in the foreground always defers and stamps the time for its usage type. A
 * violation just after the game leaves the foreground still defers for the grace period.
 */
using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;

namespace AlriTra.Services;

public sealed class SelfEnforcingGameService : ISelfEnforcingGameService
{
    /// <summary>
    /// Matching ignores case, and names are trimmed before lookup.
    /// </summary>
    private static readonly HashSet<string> AllowlistedGames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Frog Shooter Game"
    };

    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// Last time an allowlisted game was in front, kept per usage type.
    /// </summary>
    private readonly Dictionary<UsageType, DateTime> _lastForegroundByUsageType = new();

    public SelfEnforcingGameService(
        IActiveWindowTrackingService activeWindowTrackingService,
        IDateTimeProvider dateTimeProvider)
    {
        _activeWindowTrackingService = activeWindowTrackingService;
        _dateTimeProvider = dateTimeProvider;
    }

    public bool SuppressParentNotificationsDuringDeferral { get; } = true;

    public TimeSpan ForegroundGracePeriod { get; } = TimeSpan.FromSeconds(30);

    public bool IsSelfEnforcingGame(string appName)
    {
        return !string.IsNullOrWhiteSpace(appName) && AllowlistedGames.Contains(appName.Trim());
    }

    /// <summary>
    /// With the game last in front at 12:00:00, a violation at 12:00:25 defers (25s ≤ 30s), but one
    /// at 12:00:31 does not. The local clock is used.
    /// </summary>
    public bool ShouldDeferEnforcement(UsageType usageType, bool isLimitViolated)
    {
        var now = _dateTimeProvider.Now;
        var currentApp = _activeWindowTrackingService.GetCurrentApp();

        if (IsSelfEnforcingGame(currentApp))
        {
            _lastForegroundByUsageType[usageType] = now;
            return true;
        }

        // Without a violation the grace period is never consulted.
        if (!isLimitViolated)
        {
            return false;
        }

        if (_lastForegroundByUsageType.TryGetValue(usageType, out var lastForegroundTime)
            && now - lastForegroundTime <= ForegroundGracePeriod)
        {
            return true;
        }

        return false;
    }
}
