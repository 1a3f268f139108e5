/*
 * Plain exception whose parameterless constructor fills in a fixed message saying the
 * authentication endpoint is temporarily unreachable. The other constructors take the caller's
 * message.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class TransientAuthException : Exception
{
    public TransientAuthException()
        : base("Authentication endpoint is temporarily unreachable.")
    {
    }

    public TransientAuthException(string message)
        : base(message)
    {
    }

    public TransientAuthException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
