/*
 * Validator for the station Directory settings; its constructor adds no rules, so every Directory
 * instance passes validation.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DirectorySettingsValidation : AbstractValidator<Settings.Station.Directory>
    {
        public DirectorySettingsValidation()
        {
        }
    }
}
