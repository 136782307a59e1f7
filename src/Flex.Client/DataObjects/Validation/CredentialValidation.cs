/*
 * Defines FluentValidation rules for a Credential, all registered in the constructor, so one
 * instance can validate any number of credentials. Activation must come before expiration when
 * both are present. A facility code is required once a mode above zero is chosen. Issue code,
 * anti-passback location, vacation duration, use limit and seven trigger codes must fall in fixed
 * ranges, and each of those range rules carries a WhenNotNull guard.
 */
using Flex.Client.DataObjects.CardholderDetails;
using FluentValidation;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Flex.Client.DataObjects.Validation
{
    /// <summary>
    /// This attribute hides the class from editor completion lists, but it stays public and usable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CredentialValidation : AbstractValidator<Credential>
    {
        public CredentialValidation() 
        {
            // Read this call from the inside out: RuleFor Activation, then LessThan Expiration,
            // then When both have values, then WithMessage. Because the comparison is strictly
            // less-than, equal dates fail too. The rule is skipped when either date is null.
            DefaultValidatorOptions.WithMessage<Credential, DateTime?>(DefaultValidatorOptions.When<Credential, DateTime?>(
                DefaultValidatorExtensions.LessThan<Credential, DateTime>(RuleFor(p => p.Activation), p => p.Expiration),
                p => p.Activation.HasValue && p.Expiration.HasValue),
                "Activation cannot be greater than expiration date.");

            // Read this call from the inside out: the facility code must be greater than -1 and
            // not empty. The check only runs when Mode has a value whose integer cast is above
            // zero. For example, Mode 0 skips it, while Mode 2 with a facility code of -1 fails.
            DefaultValidatorOptions.WithMessage<Credential, int?>(DefaultValidatorOptions.When<Credential, int?>(
                DefaultValidatorExtensions.NotEmpty<Credential, int?>(DefaultValidatorExtensions.GreaterThan(RuleFor(p => p.FacilityCode), -1)),
                p => p.Mode.HasValue && (int)p.Mode.Value > 0),
                "Facility code is required when mode is not set to Auto");

            // The issue code may range from -1 to 255 inclusive, so 256 or -2 fails.
            RuleFor(p => p.IssueCode)
                .GreaterThanOrEqualTo<Credential, int>(-1)
                .LessThanOrEqualTo<Credential, int>(255)
                .WhenNotNull();

            // ApbLocation uses the same inclusive window of -1 to 255 as the issue code.
            RuleFor(p => p.ApbLocation)
                .GreaterThanOrEqualTo<Credential, int>(-1)
                .LessThanOrEqualTo<Credential, int>(255)
                .WhenNotNull();

            // VacationDuration has only a lower bound of -1, so any larger value passes.
            RuleFor(p => p.VacationDuration)
                .GreaterThanOrEqualTo<Credential, int>(-1)
                .WhenNotNull();

            // UseLimit is limited to -1 through 255 inclusive, the same window as the issue code.
            RuleFor(p => p.UseLimit)
                .GreaterThanOrEqualTo<Credential, int>(-1)
                .LessThanOrEqualTo<Credential, int>(255)
                .WhenNotNull();

            // Each of the seven trigger codes needs zero or more, so -1 fails here, unlike the
            // fields above that accept -1.
            RuleFor(p => p.TriggerCode1)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode2)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode3)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode4)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode5)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode6)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();

            RuleFor(p => p.TriggerCode7)
                .GreaterThanOrEqualTo<Credential, int>(0)
                .WhenNotNull();
        }
    }
}
