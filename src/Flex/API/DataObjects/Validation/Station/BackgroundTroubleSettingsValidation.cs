/*
 * BackgroundTrouble values are checked here without any rules, so the AlarmGrid's
 * BackgroundTrouble property always validates successfully.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BackgroundTroubleSettingsValidation : AbstractValidator<BackgroundTrouble>
    {
        public BackgroundTroubleSettingsValidation()
        {
        }
    }
}
