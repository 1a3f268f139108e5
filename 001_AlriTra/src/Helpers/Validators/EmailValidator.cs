/*
 * Validates one string as an email address. It must be non-empty and pass FluentValidation's
 * ASP.NET Core-compatible address check, and each rule has its own message.
 */
using FluentValidation;

using FluentValidation.Validators;

namespace AlriTra.Helpers.Validators;


public class EmailValidator : AbstractValidator<string>
{
    public EmailValidator()
    {
        RuleFor(email => email)
            .NotEmpty()
            .WithMessage("Email address is required")
            .EmailAddress(EmailValidationMode.AspNetCoreCompatible)
            .WithMessage("Invalid email address format");

    }
}
