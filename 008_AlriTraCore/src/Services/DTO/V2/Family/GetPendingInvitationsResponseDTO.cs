/*
 * Wraps pending invitations; the list defaults to empty when absent.
 */
using System.Collections.Generic;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class GetPendingInvitationsResponseDTO
    {
        public List<InvitationDTO> Invitations { get; set; } = new();
    }
}
