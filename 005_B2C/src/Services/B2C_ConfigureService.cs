/*
 * Builds the form-field dictionaries and endpoint URLs used for Azure AD B2C and Graph requests,
 * from configuration values read once when an instance is constructed. A shared base dictionary
 * holds client_id and client_secret. The client-credentials and password-grant methods copy it and
 * add their grant fields. The refresh-token and password-reset dictionaries are built fresh with
 * client_id only. Each URL comes from EndpointFormatter filling an AzUrl template.
 */
using B2C.Contracts.Services;
using B2C.Definitions.Types;
using B2C.Helpers;
using Configurations;

namespace B2C.Services;

public class B2C_ConfigureService : IB2C_ConfigureService
{
    private readonly string _domain;
    private readonly string _instance;
    private readonly string _graphInstance;
    private readonly string _azureAdInstance;
    private readonly string _signInPolicy;
    private readonly string _clientId;
    private readonly string _resetPasswordPolicy;
    private readonly string _clientSecret;
    private readonly string _tenantId;
    private readonly string _passwordResetRedirectUri;
    
    /// <summary>
    /// Base fields shared by the client-credentials and password grants; methods copy it rather
    /// than adding to it.
    /// </summary>
    private readonly Dictionary<string, string> _headers;
    /// <summary>
    /// All settings are read from ConfigurationManager.B2C here, so a configuration change is
    /// picked up only by instances created afterwards.
    /// </summary>
    public B2C_ConfigureService()
    {
        _signInPolicy = ConfigurationManager.B2C.SignInPolicy;
        _resetPasswordPolicy = ConfigurationManager.B2C.ResetPasswordPolicy;
        _instance = ConfigurationManager.B2C.Instance;
        _graphInstance = ConfigurationManager.B2C.GraphInstance;
        _azureAdInstance = ConfigurationManager.B2C.AzureAdInstance;
        _domain = ConfigurationManager.B2C.Domain;
        _tenantId = ConfigurationManager.B2C.TenantId;
        _clientId = ConfigurationManager.B2C.ClientId;
        _clientSecret = ConfigurationManager.B2C.ClientSecret;
        _passwordResetRedirectUri = ConfigurationManager.B2C.PasswordResetRedirectUri;
        
        _headers = new Dictionary<string, string>
        {
            [$"{HeaderType.client_id}"] = _clientId,
            [$"{HeaderType.client_secret}"] = _clientSecret
        };
    }
    public Dictionary<string, string> GetClientCredentialsHeaders()
    {
        // Copying _headers means the grant_type and scope added here never leak into the base
        // dictionary used by GetUserCredentialsHeaders.
        return new Dictionary<string, string>(_headers)
        {
            [$"{HeaderType.grant_type}"] = "client_credentials",
            [$"{HeaderType.scope}"] = EndpointFormatter.GetEndpoint(AzUrl.GraphDefault, _graphInstance),
        };
    }
    
    public Dictionary<string, string> GetUserRefreshTokenCredentialsHeaders(string refreshToken)
    {
        // This dictionary carries client_id but no client_secret, unlike the client-credentials
        // and password grants.
        return new Dictionary<string, string>
        {
            [$"{HeaderType.grant_type}"] = "refresh_token",
            [$"{HeaderType.client_id}"] = _clientId,
            [$"{HeaderType.scope}"] = GetScopes(),
            [$"{HeaderType.refresh_token}"] = refreshToken
        };
    }
    
    public Dictionary<string, string> GetUserCredentialsHeaders(string email, string password)
    {
        return new Dictionary<string, string>(_headers)
        {
            [$"{HeaderType.grant_type}"] = "password",
            [$"{HeaderType.scope}"] = GetScopes(),
            [$"{HeaderType.username}"] = email,
            [$"{HeaderType.password}"] = password,
        };
    }

    public Dictionary<string, string> GetPasswordResetPolicyHeaders(string email)
    {
        var data =  new Dictionary<string, string>
        {
            [$"{HeaderType.client_id}"] = _clientId,
            [$"{HeaderType.response_type}"] = "id_token",
            [$"{HeaderType.scope}"] = GetScopes(),
            [$"{HeaderType.redirect_uri}"] = _passwordResetRedirectUri
        };
        // A new GUID is generated on every call, so two calls never return the same nonce.
        data.Add($"{HeaderType.nonce}", Guid.NewGuid().ToString());
        return data;
    }

    public string GetAzureAdTokenEndpoint()
    {
        return EndpointFormatter.GetEndpoint(AzUrl.ClientCredentials, _azureAdInstance, _tenantId);
    }

    public string GetB2CAuthEndpoint()
    {
        // Instance and domain are concatenated with no separator, so any slash between them must
        // already be in the configured values.
        return EndpointFormatter.GetEndpoint(AzUrl.Authenticate, _instance + _domain, _signInPolicy);
    }

    public string GetUserEndpoint(string? userId = null)
    {
        return EndpointFormatter.GetEndpoint(AzUrl.GraphUser, _graphInstance, userId);
    }

    public string GetUserByEmailEndpoint(string email)
    {
        // The filter is an OData startswith on userPrincipalName, so it matches any principal name
        // that begins with the formatted email.
        return EndpointFormatter.GetEndpoint(AzUrl.GraphParams, _graphInstance, $"startswith(userPrincipalName,'{FormatEmail(email)}')");
    }

    private static string FormatEmail(string email)
    {
        return Uri.EscapeDataString(email.Replace("@","_").Replace("'", "''"));
    }

    private string GetScopes()
    {
        // This scope string is shared by the password, refresh-token and password-reset
        // dictionaries.
        return EndpointFormatter.GetEndpoint(AzUrl.Scope, _domain, _clientId, ScopesFormatter.GetScope());
    }

    public string GetB2CPasswordResetEndpoint()
    {
        return EndpointFormatter.GetEndpoint(AzUrl.PasswordReset, _instance + _domain, _resetPasswordPolicy);
    }
}
