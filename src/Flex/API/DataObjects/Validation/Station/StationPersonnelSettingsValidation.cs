/*
 * Validator for StationPersonnel with an empty constructor, so every StationPersonnel instance is
 * accepted as valid when checked.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StationPersonnelSettingsValidation : AbstractValidator<StationPersonnel>
    {
        public StationPersonnelSettingsValidation()
        {
        }
    }
}
