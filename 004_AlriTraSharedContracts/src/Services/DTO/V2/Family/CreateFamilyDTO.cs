/*
 * Carries first and last names for creating a family; neither is validated.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.Services.DTO.V2.Family
{
    public class CreateFamilyDTO
    {
        public string FirstName { get; set; }
        public string Lastname { get; set; }
    }
}
