using System.Runtime.InteropServices;
using Windows.Security.Credentials;

using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.Auth;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Services
{
    /// <summary>
    /// Keeps access and refresh tokens in the Windows password vault, one resource per token kind
    /// per user, named by the formats below filled with the user's object id.
    /// </summary>
    public class PasswordVaultTokenStorage : ITokenStorageService
    {
        private readonly IUserInfoStorageService _userInfoService;
        private readonly ILoggerService _logger;
        private readonly PasswordVault vault = new();

        private readonly string _accessTokenResourceName;
        private readonly string _refreshResourceName;

        /// <summary>
        /// A stored "/" is read back as no token.
        /// </summary>
        private const string _defaultTokenValue = "/";

        public PasswordVaultTokenStorage(ILoggerService logger)
        {
            _userInfoService = App.GetService<IUserInfoStorageService>();
            _logger = logger;

            _accessTokenResourceName = "a{0}";
            _refreshResourceName = "r{0}";
        }

        public void StoreTokens(Tokens tokens)
        {
            StoreAccessToken(tokens.AccessToken);
            StoreRefreshToken(tokens.RefreshToken);
        }

        public void StoreAccessToken(string token)
        {
            HandleTokenCallback(_accessTokenResourceName, StoreToken, token);
        }

        public void StoreRefreshToken(string token)
        {
            HandleTokenCallback(_refreshResourceName, StoreToken, token);
        }

        public Tokens RetrieveTokens()
        {
            // Either token may come back empty when nothing is stored or no user is signed in.
            return new Tokens(RetrieveAccessToken()!, RetrieveRefreshToken()!);
        }

        public string RetrieveAccessToken()
        {
            return HandleTokenCallback(_accessTokenResourceName, GetToken)!;
        }

        public string? RetrieveRefreshToken()
        {
            return HandleTokenCallback(_refreshResourceName, GetToken)!;
        }

        public void RemoveTokens()
        {
            RemoveAccessToken();
            RemoveRefreshToken();
        }

        public void RemoveAccessToken()
        {
            RemoveTokenResource(_accessTokenResourceName);
        }

        public void RemoveRefreshToken()
        {
            RemoveTokenResource(_refreshResourceName);
        }

        /// <summary>
        /// Stores token through the vault, it either adds a new passcode entry to storage
        /// or, if the user already exisits, it updates the password within the current user
        /// equal to the value given to the function.
        /// </summary>
        /// <param name="credential">The credentials where password and userinfo is stored.</param>
        /// <returns>Returns an empty string as the password is the only data to be read,
        /// this is just to satisfy function callback</returns>
        private string StoreToken(PasswordCredential credential)
        {
            // The vault keeps one entry per resource and user name, so the old entry is removed
            // before adding the new value.
            TryRemoveExistingCredential(credential.Resource, credential.UserName);
            vault.Add(credential);
            return string.Empty;
        }

        /// <summary>
        /// Removes the token stored within the vault with a userinfo search
        /// </summary>
        /// <param name="credential">The userinfo that will be uised to search and remove userinfo within the vault</param>
        /// <returns>Returns an empty string as the password is the only data to be read</returns>
        private string RemoveToken(PasswordCredential credential)
        {
            TryRemoveExistingCredential(credential.Resource, credential.UserName);
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the password stored within the vault as passcode
        /// </summary>
        /// <param name="credential">The userinfo that will be used to search and read the stored password</param>
        /// <returns>
        /// returns string the stored password if found, empty string if nothing found or the password stored 
        /// is a default setting or false entry e.g "/"
        /// </returns>
        private string GetToken(PasswordCredential credential)
        {
            credential.RetrievePassword();
            if (credential.Password.Equals(_defaultTokenValue))
            {
                return string.Empty;
            } 
            return credential.Password;
        }

        /// <summary>
        /// Based on a token value being passed a function is called to token the dynamically created resource
        /// The resource is placed into the PasswordCredetial and the callback is then called natvieluy whether
        /// it's update or read, etc which is then called.
        /// 
        /// name is confusing but this is the function which is called everytime we either update 
        /// the tokens or refresh tokens the "business layer" calls this
        /// </summary>
        /// <param name="token"></param>
        /// <param name="actionCallback"></param>
        /// <returns></returns>
        private string? HandleTokenCallback(
            string tokenResource, 
            TokenActionCallback actionCallback,
            string? token = null)
        {
            try
            {
                string key = _userInfoService.GetOId();

                // With no signed-in object id there is no resource name, so nothing is read or
                // written.
                if (string.IsNullOrEmpty(key))
                {
                    return string.Empty;
                }

                string resource = string.Format(tokenResource, key);
                var usernames = BuildVaultUsernames(
                    key,
                    _userInfoService.GetVaultLookupEmail(),
                    _userInfoService.GetUserName());

                if (!string.IsNullOrEmpty(token))
                {
                    // Writes always use the first user name, the object id form; the other names
                    // only exist to find entries written under older user names.
                    return actionCallback(new PasswordCredential(resource, usernames[0], token));
                }

                // Reads try each known user name in priority order, then any remaining entry under
                // the resource, returning the first one that can be read.
                var storedCredentials = FindCredentialsByResource(resource).ToList();
                foreach (var username in usernames)
                {
                    var storedCredential = storedCredentials.FirstOrDefault(c =>
                        c.UserName.Equals(username, StringComparison.Ordinal));
                    if (storedCredential == null)
                    {
                        continue;
                    }

                    try
                    {
                        return actionCallback(storedCredential);
                    }
                    catch (Exception ex) when (ex is COMException or ArgumentException or InvalidOperationException)
                    {
                    }
                }

                foreach (var storedCredential in storedCredentials)
                {
                    try
                    {
                        return actionCallback(storedCredential);
                    }
                    catch (Exception ex) when (ex is COMException or ArgumentException or InvalidOperationException)
                    {
                    }
                }

                // Empty means no readable token; callers cannot tell this apart from a failure.
                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return string.Empty;
            }
        }

        internal static IReadOnlyList<string> BuildVaultUsernames(string storedOid, string? vaultEmail, string? legacyUserName)
        {
            var usernames = new List<string>();
            AddVaultUsername(usernames, storedOid);

            if (!string.IsNullOrWhiteSpace(vaultEmail)
                && IsLikelyEmail(vaultEmail)
                && !vaultEmail.Equals(storedOid, StringComparison.Ordinal))
            {
                AddVaultUsername(usernames, vaultEmail);
            }

            if (!string.IsNullOrWhiteSpace(legacyUserName)
                && IsLikelyEmail(legacyUserName)
                && !legacyUserName.Equals(storedOid, StringComparison.Ordinal)
                && !legacyUserName.Equals(vaultEmail, StringComparison.Ordinal))
            {
                AddVaultUsername(usernames, legacyUserName);
            }

            return usernames;
        }

        private static void AddVaultUsername(ICollection<string> usernames, string value)
        {
            var username = $"oid{value}";
            if (!usernames.Contains(username, StringComparer.Ordinal))
            {
                usernames.Add(username);
            }
        }

        private static bool IsLikelyEmail(string value)
        {
            var at = value.IndexOf('@');
            return at > 0 && at < value.Length - 1;
        }

        /// <summary>
        /// A failed vault lookup, including no entries for the resource, yields nothing instead of
        /// throwing.
        /// </summary>
        private IEnumerable<PasswordCredential> FindCredentialsByResource(string resource)
        {
            IReadOnlyList<PasswordCredential> credentials;
            try
            {
                credentials = vault.FindAllByResource(resource);
            }
            catch (Exception ex) when (ex is COMException or ArgumentException or InvalidOperationException)
            {
                // The lookup runs when enumeration starts, so errors appear at the caller's first
                // iteration, not when this method is called.
                yield break;
            }

            foreach (var credential in credentials)
            {
                yield return credential;
            }
        }

        private void TryRemoveExistingCredential(string resource, string username)
        {
            try
            {
                var credential = FindCredentialsByResource(resource)
                    .FirstOrDefault(c => c.UserName.Equals(username, StringComparison.Ordinal));
                if (credential != null)
                {
                    vault.Remove(credential);
                }
            }
            catch (Exception)
            {
                // Missing credential or COM unavailability should not prevent a new write.
            }
        }

        /// <summary>
        /// Removes every entry under the resource, whatever its user name, so tokens written under
        /// older names are cleared too.
        /// </summary>
        private void RemoveTokenResource(string tokenResource)
        {
            try
            {
                string key = _userInfoService.GetOId();
                if (string.IsNullOrEmpty(key))
                {
                    return;
                }

                var resource = string.Format(tokenResource, key);
                foreach (var credential in FindCredentialsByResource(resource))
                {
                    try
                    {
                        vault.Remove(credential);
                    }
                    catch (Exception ex) when (ex is COMException or ArgumentException or InvalidOperationException)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        public delegate string? TokenActionCallback(PasswordCredential credential);
    }
}
