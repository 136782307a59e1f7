/*
 * Empty validator for LowerResistance; InputConversionTableSettingsValidation uses it, and with no
 * rules its check of that property always succeeds.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LowerResistanceSettingsValidation : AbstractValidator<LowerResistance>
    {
        public LowerResistanceSettingsValidation()
        {
        }
    }
}
