/*
 * Checks an Operator's username, name, email, profile and view index against character, length and
 * range limits, with each property on its own rule chain.
 */
using System;
using System.ComponentModel;
using FluentValidation;
using FluentValidation.Validators;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OperatorValidation : AbstractValidator<Operator>
    {
        public OperatorValidation(IServiceProvider serviceProvider)
        {
            RuleFor(p => p.Username).AnsiCharacters().Length(0, 250).WhenNotNull();
            RuleFor(p => p.Name).AnsiCharacters().UnlessIsNullOrEmpty();
            // Length(0, 256) allows up to 256 characters, and AspNetCoreCompatible mode only
            // checks the shape of the address around its '@', not whether it exists.
            RuleFor(p => p.Email).AnsiCharacters().Length(0, 256).EmailAddress(EmailValidationMode.AspNetCoreCompatible).UnlessIsNullOrEmpty();
            RuleFor(p => p.Profile).AnsiCharacters().Length(0, 50).UnlessIsNullOrEmpty();
            // Both bounds are inclusive: 1 and 32 pass, while 0 or 33 fail.
            RuleFor(p => p.ViewIndex).GreaterThanOrEqualTo(1).LessThanOrEqualTo(32).WhenNotNull();
        }
    }
}
