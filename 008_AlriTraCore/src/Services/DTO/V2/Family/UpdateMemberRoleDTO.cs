/*
 * Body for changing a member's role; validation accepts exactly Child, Parent or FamilyAdmin, and
 * is case-sensitive.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class UpdateMemberRoleDTO
    {
        [Required]
        [RegularExpression("^(Child|Parent|FamilyAdmin)$", ErrorMessage = "Role must be 'Child', 'Parent', or 'FamilyAdmin'.")]
        public string NewRole { get; set; }
    }
}
