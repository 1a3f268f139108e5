/*
 * Request and response shapes for checking an email's invitations; the response echoes the email
 * alongside a yes/no flag and a count, which nothing here keeps consistent.
 */
namespace AlriTra.Core.Services.DTO.V2.Invitation
{
    public class CheckInvitationsDTO
    {
        public string? Email { get; set; }
    }

    public class CheckInvitationsResponseDTO
    {
        public string? Email { get; set; }
        public bool HasInvitations { get; set; }
        public int InvitationCount { get; set; }
    }
}
