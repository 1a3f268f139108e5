/*
 * Carries a new last name for the family given by FamilyId, unvalidated.
 */
namespace AlriTra.SharedContracts.Services.DTO.V2.Family
{
    public class UpdateFamilyDTO
    {
        public string Lastname { get; set; }
        public string FamilyId { get; set; }
    }
}
