/*
 * Contract for overview snapshots keyed by OverviewSnapshotKey: getting or refreshing one, and
 * invalidating either by account user and family or all at once.
 */
using AlriTra.Core.Services.DTO.V2.Overview;

namespace AlriTra.Core.Contracts.Services.V2;

public interface IOverviewSnapshotCoordinator
{
    Task<OverviewResponseDTO?> GetOverviewAsync(
        OverviewSnapshotKey key,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Refresh has the same signature as get, so callers choose between them by name.
    /// </summary>
    Task<OverviewResponseDTO?> RefreshOverviewAsync(
        OverviewSnapshotKey key,
        CancellationToken cancellationToken = default);

    void InvalidateFamily(string accountUserId, string familyId);
    void InvalidateAll();
}
