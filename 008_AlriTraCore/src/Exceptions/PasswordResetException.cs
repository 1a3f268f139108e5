/*
 * Plain exception that adds no members: empty, message, and message-with-inner-exception
 * constructors only.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class PasswordResetException : Exception
{
    public PasswordResetException()
    {
    }

    public PasswordResetException(string message)
        : base(message)
    {
    }

    public PasswordResetException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
