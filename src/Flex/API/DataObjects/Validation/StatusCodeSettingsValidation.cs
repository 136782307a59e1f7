/*
 * StatusCode has no rules here, so its check inside InputConversionTableSettingsValidation always
 * succeeds.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StatusCodeSettingsValidation : AbstractValidator<StatusCode>
    {
        public StatusCodeSettingsValidation()
        {
        }
    }
}
