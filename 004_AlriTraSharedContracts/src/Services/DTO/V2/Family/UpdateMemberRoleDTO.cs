/*
 * Sets a member's new role; it must be present and one of three exact names.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.Services.DTO.V2.Family
{
    public class UpdateMemberRoleDTO
    {
        [Required]
        [RegularExpression(@"^(Child|Parent|FamilyAdmin)$", ErrorMessage = "Role must be 'Child', 'Parent', or 'FamilyAdmin'.")]
        public string NewRole { get; set; }
    }
}
