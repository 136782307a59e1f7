/*
 * FluentValidation rules for a new and for an existing access level group. Name and Description
 * are limited to 255 characters, qualified by UnlessIsNullOrEmpty, and Activation must come before
 * Deactivation. Only the rules for creation check SecurityLevel.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.DataObjects.Validation
{
    /// <summary>
    /// The class shares its name with the Hardware type it validates, hence the qualified generic
    /// argument, and the attribute hides it from editor completion.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CreateAccessLevelGroup : AbstractValidator<Hardware.CreateAccessLevelGroup>
    {
        public CreateAccessLevelGroup()
        {
            RuleFor(p => p.SecurityLevel).IsInEnum();
            RuleFor(p => p.Name).Length(0, 255).UnlessIsNullOrEmpty();
            RuleFor(p => p.Description).Length(0, 255).UnlessIsNullOrEmpty();

            // LessThan is strict, so equal dates are rejected too; the rule is skipped unless both
            // dates are set.
            RuleFor(p => p.Activation)
            .LessThan(p => p.Deactivation)
            .When(p => p.Activation.HasValue && p.Deactivation.HasValue)
            .WithMessage("Activation cannot be greater than deactivation date.");
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AccessLevelGroup : AbstractValidator<Hardware.AccessLevelGroup>
    {
        public AccessLevelGroup()
        {
            RuleFor(p => p.Name).Length(0, 255).UnlessIsNullOrEmpty();
            RuleFor(p => p.Description).Length(0, 255).UnlessIsNullOrEmpty();

            RuleFor(p => p.Activation)
            .LessThan(p => p.Deactivation)
            .When(p => p.Activation.HasValue && p.Deactivation.HasValue)
            .WithMessage("Activation cannot be greater than deactivation date.");
        }
    }
}
