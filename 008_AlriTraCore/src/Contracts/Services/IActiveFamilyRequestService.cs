/*
 * Switch-request operations keyed by child user id: create a request toward a family, cancel,
 * approve or deny it by request id, and list pending requests or requests filtered by status.
 */
using AlriTra.Core.Services.DTO.V2.Family;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Child-initiated (and user-owned) family switching via the V3 switch-request workflow.
/// </summary>
public interface IActiveFamilyRequestService
{
    Task<SwitchRequestDTO> CreateAsync(string childUserId, string toFamilyId);
    Task<SwitchRequestDTO> CancelAsync(string childUserId, string requestId);
    Task<SwitchRequestDTO> ApproveAsync(string childUserId, string requestId);
    Task<SwitchRequestDTO> DenyAsync(string childUserId, string requestId);
    Task<List<SwitchRequestDTO>> GetPendingAsync(string childUserId);
    /// <summary>
    /// Status is optional and take defaults to 200 when the caller gives no limit.
    /// </summary>
    Task<List<SwitchRequestDTO>> GetRequestsAsync(string childUserId, SwitchRequestStatus? status = null, int take = 200);
}
