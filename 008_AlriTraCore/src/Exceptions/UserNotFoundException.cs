/*
 * Plain exception that adds no members: empty, message, and message-with-inner-exception
 * constructors only.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class UserNotFoundException : Exception
{
    public UserNotFoundException()
    {
    }

    public UserNotFoundException(string message)
        : base(message)
    {
    }

    public UserNotFoundException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
