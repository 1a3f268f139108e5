/*
 * Carries a fixed message for a null or blank email.
 */
namespace B2C.Exceptions;

public class EmailNullException : Exception
{
    public EmailNullException() : base("Email cannot be null or white space")
    {
    }
}
