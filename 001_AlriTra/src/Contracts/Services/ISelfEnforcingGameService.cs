/*
 * Contract deciding, per app and usage type, whether limit enforcement is deferred, with a
 * foreground grace period and a notification suppression flag.
 */
using AlriTra.Contracts.Types;

namespace AlriTra.Contracts.Services;

public interface ISelfEnforcingGameService
{
    bool SuppressParentNotificationsDuringDeferral { get; }
    TimeSpan ForegroundGracePeriod { get; }
    bool IsSelfEnforcingGame(string appName);
    bool ShouldDeferEnforcement(UsageType usageType, bool isLimitViolated);
}
