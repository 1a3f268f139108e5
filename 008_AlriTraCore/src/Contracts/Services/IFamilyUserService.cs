/*
 * Contract for reading the current family member and for two parent checks, one on exit and one by
 * password, that both return VerifyParent.
 */
using System.Threading.Tasks;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.FamilyUser;

namespace AlriTra.Core.Contracts.Services;

public interface IFamilyUserService
{
    Task<FamilyUserData> GetCurrentFamilyMember();
    Task<VerifyParent> VerifyParentExitAsync(VerifyParentExitDTO body);
    Task<VerifyParent> VerifyParentAsync(VerifyParentPasswordDTO body);
}
