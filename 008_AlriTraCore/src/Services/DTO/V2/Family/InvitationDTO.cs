namespace AlriTra.Core.Services.DTO.V2.Family
{
    /// <summary>
    /// A pending invitation sent from a family; Id is what cancelling the invitation takes.
    /// </summary>
    public class InvitationDTO
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
    }
}
