/*
 * Identity and IdentityId are plain data classes whose properties map to camelCase JSON keys
 * through JsonPropertyName for System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace B2C.Contracts.DTOs;

public class Identity
{
    [JsonPropertyName("signInType")]
    public string SignInType { get; set; }

    [JsonPropertyName("issuer")]
    public string Issuer { get; set; }

    [JsonPropertyName("issuerAssignedId")]
    public string IssuerAssignedId { get; set; }
}

public class IdentityId
{
    [JsonPropertyName("id")]
    public string Id { get; set; }
}
