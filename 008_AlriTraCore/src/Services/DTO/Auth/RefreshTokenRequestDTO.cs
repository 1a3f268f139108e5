using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.Auth
{
    /// <summary>
    /// Uses System.Text.Json names; the server expects "refreshToken".
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RefreshTokenRequestDTO
    {
        /// <summary>
        /// Gets or sets the refresh token to be used for generating a new access token.
        /// </summary>
        [JsonPropertyName("refreshToken")]
        public string RefreshToken { get; set; }
    }
}
