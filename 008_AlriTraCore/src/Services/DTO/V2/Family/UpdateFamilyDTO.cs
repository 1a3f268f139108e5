/*
 * Carries a family ID and a new last name for the family.
 */
namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class UpdateFamilyDTO
    {
        public string Lastname { get; set; }
        public string FamilyId { get; set; }
    }
}
