using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Core.Services.DTO.Auth;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace AlriTra.Tests.Jobs;

/// <summary>
/// Joins the core services as the app does. What the app itself supplies on Windows (local
/// settings, the token vault, the game lists kept in text files, the network state) is kept in
/// memory here.
/// </summary>
public static class CoreHost
{
    public static IServiceCollection AddAppSuppliedServices(IServiceCollection services)
    {
        // The production settings file is read from the test output folder, so it must be copied
        // there.
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.Production.json")).Build());
        // As singletons, the tokens and user info outlive every scope of one provider.
        services.AddSingleton<ITokenStorageService, MemoryTokenStorage>();
        services.AddSingleton<IUserInfoStorageService, MemoryUserInfo>();
        services.AddSingleton<INetworkInformationService, Online>();
        // Each registration gets its own TitleList instance, so the game, custom, untracked and
        // excluded lists stay independent.
        services.AddSingleton<IGamesService, TitleList>();
        services.AddSingleton<ICustomGameService, TitleList>();
        services.AddSingleton<IUntrackedGameService, TitleList>();
        services.AddSingleton<IExcludedAppsService, TitleList>();
        services.AddSingleton<IInstalledVersionProvider, Installed>();
        return services;
    }

    /// <summary>Online unless a test switches it off.</summary>
    public sealed class Online : INetworkInformationService
    {
        /// <summary>
        /// Settable so a test can go offline in the middle of a run.
        /// </summary>
        public bool Available { get; set; } = true;
        public bool IsInternetAvailable() => Available;
    }

    public sealed class Installed : IInstalledVersionProvider
    {
        public string GetInstalledVersion() => "1.0.0.0";
    }

    public sealed class TitleList : IGamesService, ICustomGameService, IUntrackedGameService, IExcludedAppsService
    {
        /// <summary>
        /// Titles compare without regard to case, so adding a title that differs only in case
        /// changes nothing.
        /// </summary>
        private readonly HashSet<string> _titles = new(StringComparer.OrdinalIgnoreCase);
        public bool Contains(string title) => _titles.Contains(title);
        public void Add(string title) => _titles.Add(title);
        public void Remove(string title) => _titles.Remove(title);
        public void AddRange(IEnumerable<string> titles) => _titles.UnionWith(titles);
        public void RemoveRange(IEnumerable<string> titles) => _titles.ExceptWith(titles);
        /// <summary>
        /// The live set is returned, so callers see later additions and removals.
        /// </summary>
        public IEnumerable<string> Get() => _titles;
    }

    public sealed class MemoryTokenStorage : ITokenStorageService
    {
        private string? _access;
        private string? _refresh;
        public void StoreTokens(Tokens tokens) => (_access, _refresh) = (tokens.AccessToken, tokens.RefreshToken);
        public void StoreAccessToken(string accesToken) => _access = accesToken;
        public void StoreRefreshToken(string refreshToken) => _refresh = refreshToken;
        /// <summary>
        /// Returns null only when both tokens are absent. One missing token still gives a Tokens
        /// with a null part.
        /// </summary>
        public Tokens? RetrieveTokens() => _access is null && _refresh is null ? null : new Tokens(_access, _refresh);
        public string? RetrieveAccessToken() => _access;
        public string? RetrieveRefreshToken() => _refresh;
        public void RemoveTokens() => (_access, _refresh) = (null, null);
        public void RemoveAccessToken() => _access = null;
        public void RemoveRefreshToken() => _refresh = null;
    }

    public sealed class MemoryUserInfo : IUserInfoStorageService
    {
        private readonly Dictionary<string, string?> _values = new();
        private LocalAuthDTO? _auth;
        /// <summary>
        /// A key never saved reads as null.
        /// </summary>
        private string? Get(string key) => _values.GetValueOrDefault(key);
        public void SaveUserId(string userId) => _values["userId"] = userId;
        public void SaveOId(string oid) => _values["oid"] = oid;
        public void SaveUserName(string userName) => _values["userName"] = userName;
        public void SaveUserInfo(string userId, string UseName) { SaveUserId(userId); SaveUserName(UseName); }
        public void SaveOidUserInfo(string oid, string useName) { SaveOId(oid); SaveUserName(useName); }
        public void SaveFamilyInfo(string familyId, string familyUserId, string familyName) { SaveFamilyId(familyId); SaveFamilyUserId(familyUserId); SaveFamilName(familyName); }
        public void SaveVaultLookupEmail(string email) => _values["vaultEmail"] = email;
        public string? GetVaultLookupEmail() => Get("vaultEmail");
        public void SaveIdentityUserId(string identityUserId) => _values["identityUserId"] = identityUserId;
        public void SaveFamilyId(string familyId) => _values["familyId"] = familyId;
        public void SaveFamilName(string FamilyName) => _values["familyName"] = FamilyName;
        public void SaveFamilyUserId(string familyUserId) => _values["familyUserId"] = familyUserId;
        public void SaveFamilyRole(string role) => _values["familyRole"] = role;
        public string? GetUserId() => Get("userId");
        public string? GetUserName() => Get("userName");
        public string? GetOId() => Get("oid");
        public string? GetFamilyId() => Get("familyId");
        public string? GetFamilyName() => Get("familyName");
        public string? GetFamilyUserId() => Get("familyUserId");
        public string? GetFamilyRole() => Get("familyRole");
        public string? GetIdentityUserId() => Get("identityUserId");
        /// <summary>
        /// Clears every saved value, including family and vault email, but keeps the saved auth.
        /// </summary>
        public void ClearUserInfo() => _values.Clear();
        public void ClearOId() => _values.Remove("oid");
        public void ClearFamilyId() => _values.Remove("familyId");
        /// <summary>
        /// Captures the user id and name as they are at the time of saving.
        /// </summary>
        public Task SaveUserAuth(string email, string password) { _auth = new LocalAuthDTO(email, password, GetUserId(), GetUserName()); return Task.CompletedTask; }
        /// <summary>
        /// Returns the saved auth only on an exact, case-sensitive match of both email and
        /// password.
        /// </summary>
        public Task<LocalAuthDTO?> GetUserAuth(string email, string password) => Task.FromResult(_auth?.Email == email && _auth.Password == password ? _auth : null);
    }
}
