/*
 * Invites an email address into a family with an optional role.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.Services.DTO.V2.Family
{
    public class InviteFamilyDTO
    {
        [Required]
        public string FamilyId { get; set; }

        [Required]
        [EmailAddress]
        public string Email { get; set; }

        /// <summary>
        /// Case-sensitive exact match; a missing or empty Role is not rejected here.
        /// </summary>
        [RegularExpression(@"^(Child|Parent|FamilyAdmin)$", ErrorMessage = "Role must be 'Child', 'Parent', or 'FamilyAdmin'.")]
        public string Role { get; set; }
    }
}
