/*
 * Body naming the invitation to accept; InvitationId has no default.
 */
namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class AcceptInvitationDTO
    {
        public string InvitationId { get; set; }
    }
}
