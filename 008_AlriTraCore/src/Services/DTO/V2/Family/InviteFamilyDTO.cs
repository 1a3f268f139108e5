namespace AlriTra.Core.Services.DTO.V2.Family
{
    /// <summary>
    /// Request body for inviting someone by e-mail into a family with a role; Name is optional and
    /// may be null.
    /// </summary>
    public class InviteFamilyDTO
    {
        public string FamilyId { get; set; }
        public string Email { get; set; }
        public string? Name { get; set; }
        public string Role { get; set; }
    }
}
