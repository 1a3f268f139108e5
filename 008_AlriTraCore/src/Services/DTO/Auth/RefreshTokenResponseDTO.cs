using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.Auth
{
    /// <summary>
    /// Both tokens are replaced together, so the caller should store the new refresh token as well
    /// as the access token.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RefreshTokenResponseDTO
    {
        /// <summary>
        /// Gets or sets the new access token.
        /// </summary>
        [JsonPropertyName("token")]
        public string Token { get; set; }
        /// <summary>
        /// Gets or sets the new refresh token.
        /// </summary>
        [JsonPropertyName("refreshToken")]
        public string RefreshToken { get; set; }
    }
}
