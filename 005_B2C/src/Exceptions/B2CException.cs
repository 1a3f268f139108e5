/*
 * Base exception for directory request errors, with or without an inner cause.
 */
namespace B2C.Exceptions;

public class B2CException : Exception
{
    public B2CException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public B2CException(string message) : base(message)
    {
    }
}
