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
    /// No constructor sets Type, so it is always null.
    /// </summary>
    public UnauthorizedExceptionType? Type { get; }

    public UnauthorizedException() { }
}
