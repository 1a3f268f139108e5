/*
 * Exception that keeps the affected address in Email next to the message. Both constructors set
 * it, and one also wraps an inner exception.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class EmailNotConfirmedException : Exception
{
    public string Email { get; }

    public EmailNotConfirmedException(string message, string email)
        : base(message)
    {
        Email = email;
    }

    public EmailNotConfirmedException(string message, string email, Exception innerException)
        : base(message, innerException)
    {
        Email = email;
    }
}
