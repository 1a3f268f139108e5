/*
 * Request type for creating a family, carrying a last and first name.
 */
namespace AlriTra.Core.Services.DTO.Family
{
    public class CreateFamilyRequestDTO
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
    }
}
