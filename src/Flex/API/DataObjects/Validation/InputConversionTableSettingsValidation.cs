/*
 * Validates an InputConversionTable by passing each of its four settings properties to its own
 * child validator. Every child validator shown here is empty, so this validator reports no
 * failures.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InputConversionTableSettingsValidation : AbstractValidator<InputConversionTable>
    {
        public InputConversionTableSettingsValidation()
        {
            // A null property is skipped, because FluentValidation does not run a child validator
            // on a null value.
            RuleFor(p => p.LowerResistance).SetValidator(new LowerResistanceSettingsValidation());
            RuleFor(p => p.ReportPriority).SetValidator(new ReportPrioritySettingsValidation());
            RuleFor(p => p.StatusCode).SetValidator(new StatusCodeSettingsValidation());
            RuleFor(p => p.UpperResistance).SetValidator(new UpperResistanceSettingsValidation());
        }
    }
}
