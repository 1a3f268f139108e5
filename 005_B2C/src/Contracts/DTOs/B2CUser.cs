/*
 * Builds the JSON body for creating a local-account user from just an email and a password. The
 * constructor validates both inputs first and then derives every other field from the email. The
 * derived fields are the principal name, the display name and nickname, and one email sign-in
 * identity. The password is set never to expire and is not forced to change.
 */
using System.Text.Json.Serialization;
using B2C.Exceptions;

namespace B2C.Contracts.DTOs;

public record B2CUser
{
    [JsonPropertyName("accountEnabled")]
    public bool AccountEnabled { get; set; }

    [JsonPropertyName("userPrincipalName")]
    public string UserPrincipalName { get; set; }

    [JsonPropertyName("passwordProfile")]
    public B2CPasswordProfile PasswordProfile { get; set; }

    [JsonPropertyName("passwordPolicies")]
    public string PasswordPolicies { get; set; }

    [JsonPropertyName("identities")]
    public Identity[] Identities { get; set; }

    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; }

    [JsonPropertyName("givenName")]
    public string GivenName { get; set; }

    [JsonPropertyName("surname")]
    public string Surname { get; set; }

    [JsonPropertyName("mailNickname")]
    public string MailNickname { get; set; }
    /// <summary>
    /// Both checks run before any field is assigned.
    /// </summary>
    public B2CUser(string email, string password)
    {
        // Validate the email and password

        Validator.ValidateEmail(email);
        Validator.ValidatePassword(password);

        AccountEnabled = true;
        UserPrincipalName = email.Replace('@', '_') + "@garreraB2C.onmicrosoft.com";
        DisplayName = email.Split('@')[0];

        PasswordProfile = new B2CPasswordProfile
        {
            Password = password,
            ForceChangePasswordNextSignIn = false
        };
        // Keeps the password from expiring.
        PasswordPolicies = "DisablePasswordExpiration";
        Identities = new[]
        {
            new Identity
            {
                // Users sign in with their raw email address, not the rewritten principal name.
                SignInType = "emailAddress",
                Issuer = "garreraB2C.onmicrosoft.com",
                IssuerAssignedId = email,
            }
        };
        MailNickname = email.Split('@')[0];
    }
}
