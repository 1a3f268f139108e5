/*
 * Fourteen members in three blank-line-separated groups of seven, five and two; TokenExpired comes
 * first, so it is the default value.
 */
namespace B2C.Definitions.Types;

public enum UnauthorizedExceptionType
{
    TokenExpired,
    TokenInvalid,
    TokenNotFound,
    RefreshTokenExpired,
    InvalidRefreshToken,
    RefreshTokenNotFound,
    RefreshTokenRejected,
    
    RefreshPersistentlyFailing,
    RefreshTokenNullOrEmpty,
    EmptyTokenResponse,
    RefreshFailedUnsuccessful,
    AnonymousRequestServerRejected,

    UnauthorizedRequest,
    SystemError
}
