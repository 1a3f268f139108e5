/*
 * Validates a password with four separate rules: not empty, 8 to 256 characters, and at least
 * three of four character classes. Each rule is independent, so one weak password can collect
 * several messages at once.
 */
using FluentValidation;

using System.Text.RegularExpressions;

namespace AlriTra.Helpers.Validators;


public class PasswordValidator : AbstractValidator<string>
{
    public PasswordValidator()
    {
        RuleFor(password => password)
            .NotEmpty()
                .WithMessage("Password must not be empty");

        RuleFor(password => password)
            .MinimumLength(8)
                .WithMessage("Password must be at least 8 characters long");

        RuleFor(password => password)
            .MaximumLength(256)
                .WithMessage("Password must be no more than 256 characters long");

        RuleFor(password => password)
        .Must(HaveAtLeastThreeCharacterTypes)
            .WithMessage("Password must contain at least 3 of the following: uppercase letter, lowercase letter, digit, or special character");
    }

    /// <summary>
    /// Counts how many classes appear: uppercase A-Z, lowercase a-z, digits, and anything else. For
    /// example, "abcdefg1" matches 2 and fails, while "Abcdefg1" matches 3 and passes.
    /// </summary>
    private static bool HaveAtLeastThreeCharacterTypes(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            // Null or empty fails here too, adding this message alongside the NotEmpty one.
            return false;
        }

        int typesMatched = 0;

        if (Regex.IsMatch(password, "[A-Z]"))
            typesMatched++;
        if (Regex.IsMatch(password, "[a-z]"))
            typesMatched++;
        if (Regex.IsMatch(password, "[0-9]"))
            typesMatched++;
        // Any character outside ASCII letters and digits counts here, including spaces and
        // accented letters.
        if (Regex.IsMatch(password, "[^a-zA-Z0-9]"))
            typesMatched++;

        return typesMatched >= 3;
    }
}
