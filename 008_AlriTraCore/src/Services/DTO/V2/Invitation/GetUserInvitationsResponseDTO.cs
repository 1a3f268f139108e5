/*
 * Lists a user's invitations to join families, each with inviter, role, status and expiry details.
 */
using System;
using System.Collections.Generic;

namespace AlriTra.Core.Services.DTO.V2.Invitation;

public class GetUserInvitationsResponseDTO
{
    public string UserId { get; set; }
    public List<InvitationDetailDTO> Invitations { get; set; } = new List<InvitationDetailDTO>();
    /// <summary>
    /// Sent by the API and not recomputed from Invitations.
    /// </summary>
    public int TotalInvitations { get; set; }
}

public class InvitationDetailDTO
{
    public string InvitationId { get; set; }
    public string FamilyId { get; set; }
    public string FamilyName { get; set; }
    public string InvitedBy { get; set; }
    public string InvitedByName { get; set; } // The name of the person who sent the invitation
    public string Role { get; set; }
    public string Status { get; set; }
    public DateTime InvitedAt { get; set; }
    public DateTime ExpiresAt { get; set; }
    public bool IsExpired { get; set; }
    public int DaysUntilExpiration { get; set; }
    /// <summary>
    /// Built from DaysUntilExpiration alone, ignoring IsExpired: 1 gives "Expires in 1 day" and 0
    /// gives "Expires in 0 days".
    /// </summary>
    public string ExpirationDisplayText => $"Expires in {DaysUntilExpiration} {(DaysUntilExpiration == 1 ? "day" : "days")}";
}
