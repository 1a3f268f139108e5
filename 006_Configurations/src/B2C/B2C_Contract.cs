namespace Configurations.B2C;

/// <summary>
/// Record equality compares the Scopes array by reference, not by its contents.
/// </summary>
public record B2C_Contract
{
    public string TenantId { get; set; }
    public string Endpoint { get; set; }
    public string ClientId { get; set; }
    public string Domain { get; set; }
    public string CallbackPath { get; set; }
    public string ClientSecret { get; set; }
    public string SignInPolicy { get; set; }
    public string ResetPasswordPolicy { get; set; }
    public string PasswordResetRedirectUri { get; set; }
    public string Instance { get; set; }
    /// <summary>Base of the Microsoft Graph API, ending in "/".</summary>
    public string GraphInstance { get; set; }
    /// <summary>Base of the Azure AD token endpoint for the client-credentials grant, ending in "/".</summary>
    public string AzureAdInstance { get; set; }
    public string Audience { get; set; }
    /// <summary>
    /// Stays null when the JSON has no Scopes entry; it does not become an empty array.
    /// </summary>
    public string[] Scopes { get; set; }
    /// <summary>
    /// Stays 0 when absent.
    /// </summary>
    public int Timeout { get; set; }
}
