/*
 * Contract for local user-info storage. It saves and reads user, OId, identity, family and vault
 * lookup values as nullable strings, clears them, and handles a local auth record keyed by email
 * and password.
 */
using AlriTra.Core.Services.DTO.Auth;

namespace AlriTra.Core.Contracts.Services;

public interface IUserInfoStorageService
{
    void SaveUserId(string userId);
    void SaveOId(string oid);
    void SaveUserName(string userName);
    void SaveUserInfo(string userId, string UseName);
    void SaveOidUserInfo(string oid, string useName);
    /// <summary>
    /// Saves family id, family user id and family name in one call, alongside the single-field
    /// setters below.
    /// </summary>
    void SaveFamilyInfo(string familyId, string familyUserId, string familyName);
    void SaveVaultLookupEmail(string email);
    string? GetVaultLookupEmail();

    void SaveIdentityUserId(string identityUserId);
    void SaveFamilyId(string familyId);
    void SaveFamilName(string FamilyName);
    void SaveFamilyUserId(string familyUserId);
    void SaveFamilyRole(string role);
    string? GetUserId();
    string? GetUserName();
    string? GetOId();
    string? GetFamilyId();
    string? GetFamilyName();
    string? GetFamilyUserId();
    string? GetFamilyRole();
    string? GetIdentityUserId();
    /// <summary>
    /// Clearing has three scopes: all user info, only the OId, or only the family id.
    /// </summary>
    void ClearUserInfo();
    void ClearOId();
    void ClearFamilyId();

    /// <summary>
    /// These are the only async members: they save local auth, and they retrieve it as a nullable
    /// LocalAuthDTO from email and password.
    /// </summary>
    Task SaveUserAuth(string email, string password);
    Task<LocalAuthDTO?> GetUserAuth(string email, string password);
}
