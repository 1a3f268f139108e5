using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.Auth
{
    /// <summary>
    /// Token, Email and Message are nullable because some replies, such as one where
    /// NeedsEmailConfirmation is true, may carry no token; RefreshToken and Id are declared
    /// non-nullable but the default constructor leaves them null until set.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AuthResponseDTO
    {
        /// <summary>
        /// Gets or sets the JWT access token.
        /// </summary>
        [JsonPropertyName("token")]
        public string? Token { get; set; }
        /// <summary>
        /// Gets or sets the refresh token.
        /// </summary>
        [JsonPropertyName("refreshToken")]
        public string RefreshToken { get; set; }
        /// <summary>
        /// Gets or sets the email address associated with the user.
        /// </summary>
        [JsonPropertyName("email")]
        public string? Email { get; set; }
        /// <summary>
        /// Gets or sets the unique identifier for the user.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the email needs to be confirmed.
        /// </summary>
        [JsonPropertyName("needsEmailConfirmation")]
        public bool NeedsEmailConfirmation { get; set; }
        /// <summary>
        /// Gets or sets a message related to the authentication response.
        /// </summary>
        [JsonPropertyName("message")]
        public string? Message { get; set; }

        /// <summary>
        /// Default constructor required for deserialization.
        /// </summary>
        public AuthResponseDTO()
        {
            // Required for deserialization
        }

        /// <summary>
        /// Constructor for creating a successful authentication response.
        /// </summary>
        public AuthResponseDTO(string token, string refreshToken, string email, string id)
        {
            // This constructor leaves NeedsEmailConfirmation false and Message null, so it only
            // fits a completed sign-in.
            this.Token = token;
            this.RefreshToken = refreshToken;
            this.Email = email;
            this.Id = id;
        }
    }
}
