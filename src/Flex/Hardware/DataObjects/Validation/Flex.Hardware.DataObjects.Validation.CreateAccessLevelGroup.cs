/*
 * Validates a request to create an access level group with FluentValidation rules set up in the
 * constructor.
 */
using FluentValidation;
using System.ComponentModel;

namespace Flex.Hardware.DataObjects.Validation
{
    /// <summary>
    /// Validation class for the CreateAccessLevelGroup
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CreateAccessLevelGroup : AbstractValidator<Flex.Hardware.DataObjects.CreateAccessLevelGroup>
    {
        public CreateAccessLevelGroup()
        {
            // NotEmpty rejects the enum's default value, so the security level must be given and
            // must also be a defined member.
            RuleFor(p => p.SecurityLevel).NotEmpty().IsInEnum();
            RuleFor(p => p.Description).Length(0, 255).UnlessIsNullOrEmpty();
            RuleFor(p => p.Name).Length(0, 255).UnlessIsNullOrEmpty();
            // Runs only when both dates are set, and equal dates fail because LessThan is strict.
            RuleFor(p => p.Activation).LessThan(p => p.Deactivation).When(p =>p.Activation.HasValue && p.Deactivation.HasValue).WithMessage("Activation cannot be greater than deactivation date.");
            RuleFor(p => p.Escort).IsInEnum();
        }
    }
}
