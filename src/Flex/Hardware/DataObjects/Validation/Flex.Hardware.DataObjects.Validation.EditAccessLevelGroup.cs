/*
 * Validates a request to edit an access level group, using the same name, description, escort and
 * date rules as creation.
 */
using FluentValidation;
using System.ComponentModel;

namespace Flex.Hardware.DataObjects.Validation
{
    /// <summary>
    /// Validation class for the EditAccessLevelGroup
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EditAccessLevelGroup : AbstractValidator<Flex.Hardware.DataObjects.EditAccessLevelGroup>
    {
        public EditAccessLevelGroup()
        {
            
            RuleFor(p => p.Name).Length(0, 255).UnlessIsNullOrEmpty();
            RuleFor(p => p.Description).Length(0, 255).UnlessIsNullOrEmpty();
            RuleFor(p => p.Escort).IsInEnum();
            // With no NotEmpty here, the enum's default value passes as long as it is a defined
            // member.
            RuleFor(p => p.SecurityLevel).IsInEnum();
            // Checked only when both dates are set; equal dates fail.
            RuleFor(p => p.Activation).LessThan(p => p.Deactivation).When(p =>p.Activation.HasValue && p.Deactivation.HasValue).WithMessage("Activation cannot be greater than deactivation date.");
        }
    }
}
