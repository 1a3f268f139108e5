/*
 * Contract for refreshing a user's owning-day state in a family, given the last acknowledged
 * sequence number. It returns a bool.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IOfflineOwningDayRefreshService
{
    Task<bool> RefreshAsync(
        string userId,
        string familyId,
        long acknowledgedThroughSequence,
        CancellationToken cancellationToken = default);
}
