/*
 * Body naming the user who should become family admin; TargetUserId is required.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class TransferAdminDTO
    {
        [Required]
        public string TargetUserId { get; set; }
    }
}
