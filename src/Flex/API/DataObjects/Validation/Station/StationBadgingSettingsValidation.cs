/*
 * Validates StationBadging by running EpadSettingsValidation on its Epad property; any failures
 * are reported under the Epad path, and a null Epad is skipped.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StationBadgingSettingsValidation : AbstractValidator<StationBadging>
    {
        public StationBadgingSettingsValidation()
        {
            RuleFor(p => p.Epad).SetValidator(new EpadSettingsValidation());
        }
    }
}
