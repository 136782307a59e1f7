/*
 * Declares an Email settings validator with no rules, so any Email instance is accepted.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EmailSettingsValidation : AbstractValidator<Email>
    {
        public EmailSettingsValidation()
        {
        }
    }
}
