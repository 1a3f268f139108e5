/*
 * Holds user records read back as JSON, with AzureAdDUserResponse wrapping them in a value array.
 * Each user carries an id, names, a mail address and its sign-in identities.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2C.Contracts.DTOs
{
    public class AzureAdDUser
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("userPrincipalName")]
        public string UserPrincipalName { get; set; }

        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

        [JsonPropertyName("givenName")]
        public string GivenName { get; set; }

        [JsonPropertyName("mail")]
        public string Mail { get; set; }

        [JsonProperty("identities")]
        public List<Identity> Identities { get; set; }
    }

    /// <summary>
    /// Deserialize a list response into this record, then read Value to get the matching users.
    /// </summary>
    public record AzureAdDUserResponse
    {
        [JsonPropertyName("value")]
        public AzureAdDUser[] Value { get; set; }
    }
}
