/*
 * Contract for family-level operations: fetching the family, creating and deleting it, and adding
 * members or removing them by user id.
 */
using System.Threading.Tasks;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Family;
using AlriTra.Core.Services.DTO.FamilyUser;

namespace AlriTra.Core.Contracts.Services;

public interface IFamilyService
{
    Task<FamilyData> GetFamily();
    Task CreateFamily(CreateFamilyRequestDTO dto);
    Task DeleteFamily();
    Task<FamilyData> AddMember(AddMemberRequestDTO body);
    Task RemoveMember(string userId);
}
