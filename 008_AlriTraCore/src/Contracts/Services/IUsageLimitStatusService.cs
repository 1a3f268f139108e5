/*
 * Contract that fetches a fresh usage-limit check for a user, family and limit type. The result is
 * nullable and the call can be cancelled.
 */
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Contracts.Services;

public interface IUsageLimitStatusService
{
    Task<UsageLimitCheckResultDTO?> GetFreshAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        CancellationToken cancellationToken = default);
}
