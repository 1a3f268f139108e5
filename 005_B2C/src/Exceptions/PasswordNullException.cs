/*
 * Carries a fixed message for a null or blank password.
 */
namespace B2C.Exceptions;

public class PasswordNullException : Exception
{
    public PasswordNullException() : base("Password cannot be null or white space")
    {
    }
}
