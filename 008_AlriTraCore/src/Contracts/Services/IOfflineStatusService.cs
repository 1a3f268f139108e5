/*
 * Contract that exposes the offline state and the pending queue count, each with its own change
 * event, and lets a caller ask for the count to be refreshed.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IOfflineStatusService
{
    bool IsOffline { get; }
    int PendingQueueCount { get; }

    event Action? OfflineStatusChanged;
    event Action? PendingCountChanged;

    void RefreshPendingCount();
}
