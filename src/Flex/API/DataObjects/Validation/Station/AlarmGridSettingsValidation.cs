/*
 * Validates an AlarmGrid by giving each of its twelve Background, Blink and Foreground properties
 * to a dedicated child validator. Every one of those child validators is shown here without rules,
 * so the grid as a whole currently produces no failures. Any rule added to a child would surface
 * under that property's path.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AlarmGridSettingsValidation : AbstractValidator<AlarmGrid>
    {
        /// <summary>
        /// Each child validator is built once per AlarmGridSettingsValidation instance and reused
        /// for every Validate call on that instance.
        /// </summary>
        public AlarmGridSettingsValidation()
        {
            // A null property is skipped rather than reported, because child validators do not run
            // on null values.
            RuleFor(p => p.BackgroundAck).SetValidator(new BackgroundAckSettingsValidation());
            RuleFor(p => p.BackgroundAlarm).SetValidator(new BackgroundAlarmSettingsValidation());
            RuleFor(p => p.BackgroundClear).SetValidator(new BackgroundClearSettingsValidation());
            RuleFor(p => p.BackgroundTrouble).SetValidator(new BackgroundTroubleSettingsValidation());
            RuleFor(p => p.BlinkAck).SetValidator(new BlinkAckSettingsValidation());
            RuleFor(p => p.BlinkAlarm).SetValidator(new BlinkAlarmSettingsValidation());
            RuleFor(p => p.BlinkClear).SetValidator(new BlinkClearSettingsValidation());
            RuleFor(p => p.BlinkTrouble).SetValidator(new BlinkTroubleSettingsValidation());
            RuleFor(p => p.ForegroundAck).SetValidator(new ForegroundAckSettingsValidation());
            RuleFor(p => p.ForegroundAlarm).SetValidator(new ForegroundAlarmSettingsValidation());
            RuleFor(p => p.ForegroundClear).SetValidator(new ForegroundClearSettingsValidation());
            RuleFor(p => p.ForegroundTrouble).SetValidator(new ForegroundTroubleSettingsValidation());
        }
    }
}
