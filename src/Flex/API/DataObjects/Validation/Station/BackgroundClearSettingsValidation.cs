/*
 * Empty validator for BackgroundClear; AlarmGridSettingsValidation calls it, but with no rules it
 * can never report a failure.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BackgroundClearSettingsValidation : AbstractValidator<BackgroundClear>
    {
        public BackgroundClearSettingsValidation()
        {
        }
    }
}
