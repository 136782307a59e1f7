/*
 * Validates an Alarm by passing its AlarmAttribute, AlarmLoop and AlarmSound properties to their
 * own child validators. All three are shown empty, so an Alarm currently never fails validation.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AlarmSettingsValidation : AbstractValidator<Settings.Station.Alarm>
    {
        public AlarmSettingsValidation()
        {
            RuleFor(p => p.AlarmAttribute).SetValidator(new AlarmAttributeSettingsValidation());
            RuleFor(p => p.AlarmLoop).SetValidator(new AlarmLoopSettingsValidation());
            RuleFor(p => p.AlarmSound).SetValidator(new AlarmSoundSettingsValidation());
        }
    }
}
