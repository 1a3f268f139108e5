/*
 * Records why a logout happened: the trigger and an optional text cause, built directly or from an
 * exception.
 */
using B2C.Definitions.Types;
using AlriTra.Core.Exceptions;

namespace AlriTra.Contracts.Services;

public sealed record LogoutReason(LogoutTrigger Trigger, string? Cause = null)
{
    public static readonly LogoutReason UserRequested = new(LogoutTrigger.UserRequested);

    public static LogoutReason From(LogoutTrigger trigger, Exception exception)
    {
        // An UnauthorizedException with a non-null Type gives that Type's text; any other
        // exception gives its runtime type name, such as "InvalidOperationException".
        var cause = exception is UnauthorizedException { Type: { } unauthorizedType }
            ? unauthorizedType.ToString()
            : exception.GetType().Name;
        return new LogoutReason(trigger, cause);
    }
}
