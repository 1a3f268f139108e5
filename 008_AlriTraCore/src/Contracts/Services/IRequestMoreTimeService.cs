/*
 * Contract for a child's time-extension requests: creating one, listing them, and approving or
 * denying one by request id. Every call returns a nullable response.
 */
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

namespace AlriTra.Core.Contracts.Services;

public interface IRequestMoreTimeService
{
    Task<CreateTimeExtensionResponseDTO?> CreateAsync(
        string childUserId,
        CreateTimeExtensionRequestDTO dto);

    /// <summary>
    /// familyId and status are optional filters that default to null, and take defaults to 200.
    /// </summary>
    Task<List<TimeExtensionRequestDTO>> GetRequestsAsync(
        string childUserId,
        string? familyId = null,
        string? status = null,
        int take = 200);

    /// <summary>
    /// Approve and deny may be sent without a body, because their DTO defaults to null.
    /// </summary>
    Task<ApproveTimeExtensionResponseDTO?> ApproveAsync(
        string childUserId,
        string requestId,
        ApproveTimeExtensionRequestDTO? dto = null);

    Task<DenyTimeExtensionResponseDTO?> DenyAsync(
        string childUserId,
        string requestId,
        DenyTimeExtensionRequestDTO? dto = null);
}
