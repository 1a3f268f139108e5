using System;

using B2C.Definitions.Types;

using AlriTra.Core.Events;

namespace AlriTra.Core.Exceptions;

/// <summary>
/// Derives from UnauthorizedAccessException, so existing catches of that type also catch this.
/// </summary>
public class UnauthorizedException : UnauthorizedAccessException
{
    /// <summary>
    /// Null when the exception was made without a type.
    /// </summary>
    public UnauthorizedExceptionType? Type { get; }

    public UnauthorizedException() { }

    public UnauthorizedException(UnauthorizedExceptionType type) : base(type.ToString())
    {
        Type = type;
    }
}
