/*
 * Six error categories, numbered zero to five by default.
 */
namespace B2C.Definitions.Types;

public enum ErrorType
{
    LoginInvalid,
    UserAlreadyExists,
    PasswordTooWeak,
    InvalidEmailFormat,
    Permissions,
    UnauthorizedRequest,
}
