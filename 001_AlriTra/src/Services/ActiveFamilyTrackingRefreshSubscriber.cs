/*
 * Reloads tracking data each time the active family changes. The constructor attaches a handler
 * that starts RefreshAsync without awaiting it. RefreshAsync syncs usage, reloads screen and game
 * limits and forces an owning-day refresh, then re-evaluates enforcement.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Contracts.Services;

namespace AlriTra.Services;

public sealed class ActiveFamilyTrackingRefreshSubscriber
{
    public ActiveFamilyTrackingRefreshSubscriber(
        ICurrentUserService currentUserService,
        IScreenTimeTrackingService screenTimeTrackingService,
        IGameTimeTrackingService gameTimeTrackingService,
        IUsageSyncService usageSyncService,
        OwningDayRuntimeService owningDayRuntimeService)
    {
        currentUserService.ActiveFamilyChanged += () => _ = RefreshAsync(
            screenTimeTrackingService,
            gameTimeTrackingService,
            usageSyncService,
            owningDayRuntimeService);
    }

    private static async Task RefreshAsync(
        IScreenTimeTrackingService screenTimeTrackingService,
        IGameTimeTrackingService gameTimeTrackingService,
        IUsageSyncService usageSyncService,
        OwningDayRuntimeService owningDayRuntimeService)
    {
        try
        {
            // The steps run in order and the first exception ends the refresh, so enforcement is
            // evaluated only after every data load has succeeded.
            await usageSyncService.SyncUsageToLocalStore();
            await screenTimeTrackingService.GetLimits();
            await gameTimeTrackingService.GetLimits();
            await owningDayRuntimeService.RefreshNowAsync(forceDeferredRetries: true);
            screenTimeTrackingService.EvaluateEnforcement();
            gameTimeTrackingService.EvaluateEnforcement();
        }
        catch
        {
            // Refresh failures are ignored.
        }
    }
}
