/*
 * Validator for BlinkTrouble with an empty constructor; every BlinkTrouble value is therefore
 * accepted during AlarmGrid validation.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BlinkTroubleSettingsValidation : AbstractValidator<BlinkTrouble>
    {
        public BlinkTroubleSettingsValidation()
        {
        }
    }
}
