using AlriTra.Core.Services.DTO.V2.Invitation;

namespace AlriTra.Core.Contracts.Services.V2;

/// <summary>
/// Handles invitation operations
/// </summary>
public interface IInvitationService
{
    /// <summary>
    /// Get invitations directed AT the current user (received invitations)
    /// </summary>
    Task<GetUserInvitationsResponseDTO?> GetMyInvitationsAsync();

    /// <summary>
    /// Accept a received invitation
    /// </summary>
    Task AcceptInvitationAsync(string invitationId);

    /// <summary>
    /// Decline a received invitation
    /// </summary>
    Task DeclineInvitationAsync(string invitationId);

    /// <summary>
    /// Check for invitations (both email and code)
    /// </summary>
    Task<CheckInvitationsResponseDTO?> CheckEmailInvitationsAsync(string email);
}
