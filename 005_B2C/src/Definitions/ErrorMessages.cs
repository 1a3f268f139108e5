using B2C.Definitions.Types;

namespace B2C.Definitions;

/// <summary>
/// Holds two lookups: user-facing texts keyed by ErrorType, and diagnostic texts keyed by
/// UnauthorizedExceptionType.
/// </summary>
public static class ErrorMessages
{
    /// <summary>
    /// Provides simplified, consistent error messaging for authentication and user 
    /// management operations. This dictionary maps Azure AD specific error
    /// conditions to standard error messages that can safely be displayed to end users.
    /// </summary>
    public static readonly Dictionary<ErrorType, string> B2CErrorDictionary = new()
    {
        // Password-based authentication errors
        { ErrorType.LoginInvalid, "The Username or Password is Incorrect. Try again." },
        { ErrorType.UserAlreadyExists, "Email Already Taken." },
        { ErrorType.PasswordTooWeak, "Please Choose a Stronger Password." },
        { ErrorType.InvalidEmailFormat, "Not Valid Email Address." },
        { ErrorType.Permissions, "You Do Not Have Permission To Access The Site, Please Contact the Site Administrator." }
    };

    /// <summary>
    /// Defines detailed error messages for authentication and authorization token 
    /// operations in Azure AD B2C.
    /// Used primarily for internal logging and debugging purposes when troubleshooting 
    /// token-related authentication failures.
    /// </summary>
    public static readonly Dictionary<UnauthorizedExceptionType, string> TokenErrorDictionary = new()
    {
        { UnauthorizedExceptionType.UnauthorizedRequest, "HTTP 401 Unauthorized response from B2C during token refresh" },
        { UnauthorizedExceptionType.SystemError, "System error during token rotation - check logs for details" },
        { UnauthorizedExceptionType.InvalidRefreshToken, "Refresh token is null, empty, or invalid" },
        { UnauthorizedExceptionType.RefreshTokenNotFound, "No refresh token could be read from local storage" },
        { UnauthorizedExceptionType.RefreshTokenRejected, "Server rejected the refresh token (HTTP 401)" },
        { UnauthorizedExceptionType.RefreshPersistentlyFailing, "Token refresh kept failing with a client error; giving up and requiring sign-in" },
        { UnauthorizedExceptionType.RefreshTokenExpired, "Refresh token has expired and user needs to re-authenticate" },
        { UnauthorizedExceptionType.TokenExpired, "Access token has expired" },
        { UnauthorizedExceptionType.TokenInvalid, "Access token format is invalid" },
        { UnauthorizedExceptionType.TokenNotFound, "No access token found in storage" }
    };
}
/// <summary>
/// Provides standardized error messages for Azure AD B2C authentication and authorization operations.
/// 
/// This class maintains a centralized dictionary of user-facing error messages that are consistent 
/// and secure. These messages are used throughout the authentication flow to provide clear feedback 
/// to users without exposing internal system details.
/// 
/// The error messages are categorized by their source:
/// <list type="bullet">
///   <item><description>B2C error messages: For user-facing authentication and validation errors</description></item>
///   <item><description>Token error messages: For internal logging and debugging purposes</description></item>
/// </list>
/// </summary>
/// <remarks>
/// Design principles:
/// <list type="bullet">
///   <item><description>Messages are user-friendly and avoid technical jargon</description></item>
///   <item><description>Security-sensitive details are excluded from user-facing messages</description></item>
///   <item><description>Messages maintain consistency in tone and formatting</description></item>
/// </list>
/// 
/// Usage example:
/// <code>
/// string errorMessage = ErrorMessages.B2CErrorDictionary[ErrorType.LoginInvalid];
/// // Result: "The Username or Password is Incorrect. Try again."
/// </code>
/// </remarks>
