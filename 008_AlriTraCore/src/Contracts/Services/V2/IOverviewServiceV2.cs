/*
 * Contract that fetches the overview as a nullable response, optionally for a selected child, with
 * cancellation.
 */
using AlriTra.Core.Services.DTO.V2.Overview;

namespace AlriTra.Core.Contracts.Services.V2;

public interface IOverviewServiceV2
{
    Task<OverviewResponseDTO?> GetOverviewAsync(
        string? selectedChildUserId = null,
        CancellationToken cancellationToken = default);
}
