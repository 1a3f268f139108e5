/*
 * Names the user who should receive the family admin role.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.Services.DTO.V2.Family
{
    public class TransferAdminDTO
    {
        [Required]
        public string TargetUserId { get; set; }
    }
}
