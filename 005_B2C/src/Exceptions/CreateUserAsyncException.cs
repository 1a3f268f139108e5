/*
 * Reports user creation failures and can wrap the exception that caused them.
 */
using System;
namespace B2C.Exceptions;

public class CreateUserAsyncException : Exception
{
    public CreateUserAsyncException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public CreateUserAsyncException(string message) : base(message)
    {
    }
}
