/*
 * Validates a name string. It must be non-empty and at most 30 characters, and each failing rule
 * reports its own message.
 */
using FluentValidation;

using FluentValidation.Validators;

namespace AlriTra.Helpers.Validators;


public class NameValidator : AbstractValidator<string>
{
    public NameValidator()
    {
        // FluentValidation's NotEmpty also fails whitespace-only strings, even though these pass
        // the one-character minimum.
        RuleFor(name => name)
            .NotEmpty()
            .WithMessage("Name is required")
            .MinimumLength(1)
            .WithMessage("Name should have at least 1 character")
            .MaximumLength(30)
            .WithMessage("Name should not be more than 30 characters");

    }
}
