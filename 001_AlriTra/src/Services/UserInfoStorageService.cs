/*
 * Persists user and family identity strings in the app's local settings under fixed keys, and
 * keeps one password-encrypted local auth record per email. All reads go through Get, which
 * returns null when the stored value is null or absent. Clearing sets the chosen keys to null, so
 * later reads of those keys return null.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Core.Services.DTO.Auth;
using System.Text.Json;
using Windows.Storage;

namespace AlriTra.Services;

public class UserInfoStorageService : IUserInfoStorageService
{
    private readonly ApplicationDataContainer _localSettings;

    // Keys for user and family info storage
    private const string UserIdKey = "userId";
    private const string UserNameKey = "userName";
    private const string VaultLookupEmailKey = "vaultLookupEmail";
    private const string FamilyUserIdKey = "familyUserId";
    private const string FamilyNameKey = "familyName";
    private const string FamilyIdKey = "familyId";
    private const string FamilyRoleKey = "familyRole";
    private const string OId = "OID";
    private const string IdentityUserIdKey = "identityUserId";

    public UserInfoStorageService()
    {
        _localSettings = ApplicationData.Current.LocalSettings;

        GetUserId();
        GetUserName();
        GetFamilyUserId();
        GetFamilyId();
        GetIdentityUserId();
    }

    public void SaveUserInfo(string userId, string useName)
    {
        SaveUserId(userId);
        SaveUserName(useName);
    }
    /// <summary>
    /// The given name is stored both as the user name and as the vault lookup email.
    /// </summary>
    public void SaveOidUserInfo(string oid, string useName)
    {
        SaveOId(oid);
        SaveUserName(useName);
        SaveVaultLookupEmail(useName);
    }

    public void SaveVaultLookupEmail(string email) => Save(VaultLookupEmailKey, email);
    public string? GetVaultLookupEmail() => Get(VaultLookupEmailKey);
    public void SaveIdentityUserId(string identityUserId) => Save(IdentityUserIdKey, identityUserId);
    public void SaveUserId(string userId) => Save(UserIdKey, userId);
    public void SaveOId(string oid) => Save(OId, oid);
    public void SaveUserName(string UseName) => Save(UserNameKey, UseName);

    public void SaveFamilyInfo(string familyId, string FamilyUserId, string FamilyName)
    {
        SaveFamilyId(familyId);
        SaveFamilyUserId(FamilyUserId);
        SaveFamilName(FamilyName);
    }

    /// <summary>
    /// Stores its argument under the family id key.
    /// </summary>
    public void SaveFamilyId(string familyUserId) => Save(FamilyIdKey, familyUserId);
    public void SaveFamilyUserId(string familyUserId) => Save(FamilyUserIdKey, familyUserId);
    public void SaveFamilName(string FamilyName) => Save(FamilyNameKey, FamilyName);
    public void SaveFamilyRole(string role) => Save(FamilyRoleKey, role);

    public string? GetUserId() => Get(UserIdKey);

    public string? GetOId() => Get(OId);
    public string? GetUserName() => Get(UserNameKey);
    public string? GetFamilyId() => Get(FamilyIdKey);
    public string? GetFamilyName() => Get(FamilyNameKey);
    public string? GetFamilyUserId() => Get(FamilyUserIdKey);
    public string? GetFamilyRole() => Get(FamilyRoleKey);
    public string? GetIdentityUserId() => Get(IdentityUserIdKey);

    /// <summary>
    /// Clears user, OId, identity, vault email and family id, user and role keys; ClearFamilyId
    /// also clears the family name.
    /// </summary>
    public void ClearUserInfo() => Clear(UserIdKey, UserNameKey, VaultLookupEmailKey, FamilyUserIdKey, FamilyIdKey, FamilyRoleKey, IdentityUserIdKey, OId);
    public void ClearOId() => Clear(OId);
    public void ClearFamilyId() => Clear(FamilyIdKey, FamilyUserIdKey, FamilyNameKey, FamilyRoleKey);

    /// <summary>
    /// The record holds the email, password and the stored user id and name (empty when unset). It
    /// is serialized to JSON, encrypted with the password and stored under the email plus ".auth",
    /// replacing any earlier record for that email.
    /// </summary>
    public async Task SaveUserAuth(string email, string password)
    {
        var data = new LocalAuthDTO(email, password, GetUserId() ?? string.Empty, GetUserName() ?? string.Empty);
        var jsonData = JsonSerializer.Serialize(data);

        var encryptJson = await AesJsonEncryptor.EncryptJsonAsync(jsonData, password);
        var localAuthStoreKey = email + ".auth";
        Save(localAuthStoreKey, encryptJson);
    }

    /// <summary>
    /// Returns null when no record exists for the email or when decryption gives an empty result.
    /// </summary>
    public async Task<LocalAuthDTO?> GetUserAuth(string email, string password)
    {
        var localAuthStoreKey = email + ".auth";
        var encryptData = Get(localAuthStoreKey);
        if (encryptData == null) return null;

        var json = await AesJsonEncryptor.DecryptJsonAsync(encryptData, password);
        if (string.IsNullOrEmpty(json)) return null;

        return JsonSerializer.Deserialize<LocalAuthDTO>(json);
    }

    private void Save(string key, string value)
    {
        _localSettings.Values[key] = value;
    }

    private string? Get(string key)
    {
        // Stored objects are returned through ToString, so a non-string value under these keys
        // still reads as text.
        return _localSettings.Values[key]?.ToString();
    }

    private void Clear(params string[] keys)
    {
        foreach (var key in keys)
        {
            _localSettings.Values[key] = null;
        }
    }
}
