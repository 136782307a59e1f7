/*
 * Validator for the top-level Settings object; no rules are registered, so validating any Settings
 * instance yields success.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SettingsValidation : AbstractValidator<Settings.Settings>
    {
        public SettingsValidation()
        {
        }
    }
}
