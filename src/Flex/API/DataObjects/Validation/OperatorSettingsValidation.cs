/*
 * Validates StationSettings objects but registers no rules yet, so every instance checked with it
 * comes back valid.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OperatorSettingsValidation : AbstractValidator<StationSettings>
    {
        public OperatorSettingsValidation()
        {
        }
    }
}
