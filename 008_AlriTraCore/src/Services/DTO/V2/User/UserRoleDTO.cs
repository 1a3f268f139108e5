/*
 * Describes one user role, its optional family by id and name, and an active-family flag.
 */
namespace AlriTra.Core.Services.DTO.V2.User
{
    public class UserRoleDTO
    {
        public string Role { get; set; } = null!;
        public string? FamilyId { get; set; }
        public string? FamilyName { get; set; }
        public bool IsActiveFamily { get; set; }
    }
}
