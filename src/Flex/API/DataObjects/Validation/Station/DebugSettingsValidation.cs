/*
 * Validator for the station Debug settings that registers no rules, so any Debug instance
 * validates successfully.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DebugSettingsValidation : AbstractValidator<Settings.Station.Debug>
    {
        public DebugSettingsValidation()
        {
        }
    }
}
