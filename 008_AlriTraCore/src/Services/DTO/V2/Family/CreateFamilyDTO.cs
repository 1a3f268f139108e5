/*
 * Input for creating a family: first name, family name and time zone.
 */
namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class CreateFamilyDTO
    {
        public string FirstName { get; set; }
        public string FamilyName { get; set; }
        public string TimeZone { get; set; }
    }
}
