using AlriTra.Core.Services.DTO.Auth;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Parses the JWT and rotates tokens.
/// </summary>
public interface ITokenService
{
    /// <summary>
    /// Returns null when the token cannot be parsed.
    /// </summary>
    UserJwtDTO? GetJwtUserInformation(string token);
    bool IsCurrentTokenValid();

    /// <summary>
    /// Proactive refresh — invoked from HttpClientService.GetAccessToken when
    /// the cached access token is missing or near expiry.
    /// </summary>
    Task RotateAsync();

    /// <summary>
    /// Reactive refresh — invoked from HttpClientService.IsUnauthorized after
    /// the backend rejects the current token. Bypasses the freshness cutoff
    /// because the cached token is demonstrably invalid, and forces a fresh
    /// access read so a concurrent caller's already-issued rotation is not
    /// overwritten. True when a forced rotation actually ran; false on
    /// single-flight join. Caller invalidates the server cache before retry
    /// when any forced rotation ran, since same-second `iat` after recovery
    /// is indistinguishable from the rejected token.
    /// </summary>
    Task<bool> RotateAfterRejectionAsync(string rejectedAccessToken);

    /// True between the start and completion of a token rotation. Lets callers
    /// (e.g. UpdateService) skip background work that would race with a fresh
    /// token POST + finalize sequence.
    bool IsRefreshing { get; }
}
