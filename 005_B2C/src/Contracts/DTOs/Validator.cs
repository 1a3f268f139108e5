using System.Net.Mail;
using B2C.Exceptions;

namespace B2C.Contracts.DTOs;

public static class Validator
{
    public static void ValidateEmail(string email)
    {
        // Check for null or empty input
        if (string.IsNullOrWhiteSpace(email))
        {
            throw new EmailNullException();
        }

        // Check for a valid email format using the MailAddress class
        try
        {
            var addr = new MailAddress(email);
            if (addr.Address != email) throw new EmailException(email);
        }
        catch
        {
            throw new EmailException(email);
        }
    }


    public static void ValidatePassword(string password)
    {
        // Check for null or empty input
        if (string.IsNullOrWhiteSpace(password) || password.Length < 6)
        {
            throw new PasswordNullException();
        }

        // Define password complexity rules
        bool hasUppercase = password.Any(char.IsUpper);
        bool hasLowercase = password.Any(char.IsLower);
        bool hasDigit = password.Any(char.IsDigit);
        // Spaces and punctuation both count as symbols here, since anything that is not a letter
        // or digit qualifies.
        bool hasSymbol = password.Any(ch => !char.IsLetterOrDigit(ch));

        // Check against password complexity rules
        if (hasUppercase && hasLowercase && hasDigit && hasSymbol)
        {
            // Password meets complexity requirements
            return;
        }

        // Password doesn't meet requirements, construct an error message
        List<string> errorRequirements = new List<string>();

        if (!hasUppercase)
            errorRequirements.Add("uppercase letter");

        if (!hasLowercase)
            errorRequirements.Add("lowercase letter");

        if (!hasDigit)
            errorRequirements.Add("digit");

        if (!hasSymbol)
            errorRequirements.Add("symbol");

        if (errorRequirements.Count > 0)
            throw new PasswordException(errorRequirements);
    }

    public static void ValidateCredentials(string email, string pswrd)
    {
        ValidateEmail(email);
        ValidatePassword(pswrd);
    }
}
