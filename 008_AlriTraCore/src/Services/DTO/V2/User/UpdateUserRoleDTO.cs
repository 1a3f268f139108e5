using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Request body for changing a user's role.
    /// </summary>
    public class UpdateUserRoleDTO
    {
        /// <summary>
        /// The role to change the user to.
        /// </summary>
        [Required]
        [RegularExpression("^(Child|Parent|FamilyAdmin)$", ErrorMessage = "Role must be 'Child', 'Parent', or 'FamilyAdmin'.")]
        public string NewRole { get; set; } = null!;

        /// <summary>
        /// Optional family the role change refers to.
        /// </summary>
        public string? FamilyId { get; set; }
    }
}
