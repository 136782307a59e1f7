/*
 * Validator for SortOrder that defines no rules, so any SortOrder instance comes back valid when
 * it is validated.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SortOrderSettingsValidation : AbstractValidator<SortOrder>
    {
        public SortOrderSettingsValidation()
        {
        }
    }
}
