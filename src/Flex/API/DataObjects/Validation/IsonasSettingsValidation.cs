/*
 * Declares a validator for Isonas settings that has no rules, so any Isonas instance validates as
 * valid.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class IsonasSettingsValidation : AbstractValidator<Isonas>
    {
        public IsonasSettingsValidation()
        {
        }
    }
}
