/*
 * Carries a password and a flag for whether a change is forced at the next sign-in. The wrapper
 * nests the profile under a passwordProfile key for request bodies.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2C.Contracts.DTOs;

public class B2CPasswordProfile
{
    [JsonPropertyName("password")]
    public string Password { get; set; }

    [JsonPropertyName("forceChangePasswordNextSignIn")]
    public bool ForceChangePasswordNextSignIn { get; set; }
}

[JsonObject("passwordProfile")]
public record B2CPasswordProfileWrapper
{
    [JsonPropertyName("passwordProfile")]
    public B2CPasswordProfile PasswordProfile { get; set; }
}
