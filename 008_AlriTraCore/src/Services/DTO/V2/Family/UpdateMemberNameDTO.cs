/*
 * Body carrying a member's new name, required by data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class UpdateMemberNameDTO
    {
        [Required]
        public string Name { get; set; } = string.Empty;
    }
}
