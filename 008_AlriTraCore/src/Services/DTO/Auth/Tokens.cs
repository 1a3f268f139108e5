namespace AlriTra.Core.Services.DTO.Auth
{
    /// <summary>
    /// The access and refresh token pair that token storage keeps together.
    /// </summary>
    public record Tokens(string? AccessToken, string? RefreshToken);
}
