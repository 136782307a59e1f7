/*
 * Empty validator for UpperResistance, so that property of an InputConversionTable never produces
 * a validation failure.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UpperResistanceSettingsValidation : AbstractValidator<UpperResistance>
    {
        public UpperResistanceSettingsValidation()
        {
        }
    }
}
