/*
 * Validator for AlarmSound that registers no rules, so AlarmSettingsValidation gets no failures
 * from that property.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AlarmSoundSettingsValidation : AbstractValidator<AlarmSound>
    {
        public AlarmSoundSettingsValidation()
        {
        }
    }
}
