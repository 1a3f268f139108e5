/*
 * Reports an invalid email and quotes the rejected address in its message.
 */
namespace B2C.Exceptions;

public class EmailException : Exception
{
    public EmailException(string email) : base("The email address: " + email + " is not valid")
    {
    }
}
