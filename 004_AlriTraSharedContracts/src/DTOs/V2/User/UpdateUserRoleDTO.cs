/*
 * Role change request: NewRole must be present and non-empty, and exactly Child, Parent or
 * FamilyAdmin; FamilyId has no checks.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.User
{
    public class UpdateUserRoleDTO
    {
        [Required]
        [RegularExpression("^(Child|Parent|FamilyAdmin)$", ErrorMessage = "Role must be 'Child', 'Parent', or 'FamilyAdmin'.")]
        public string NewRole { get; set; }

        public string FamilyId { get; set; }
    }
}
