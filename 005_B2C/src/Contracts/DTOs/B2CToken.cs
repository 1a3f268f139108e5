/*
 * Receives token endpoint JSON, binding the snake_case access, id and refresh token fields to
 * properties through System.Text.Json names.
 */
using System.Text.Json.Serialization;

namespace B2C.Contracts.DTOs;

public record B2CToken
{
    [JsonPropertyName("access_token")]
    public string Access_Token { get; set; }

    [JsonPropertyName("id_token")]
    public string Id_Token { get; set; }

    [JsonPropertyName("refresh_token")]
    public string Refresh_Token { get; set; }
}
