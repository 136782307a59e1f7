/*
 * Empty validator for AlarmLoop; with no rules, the AlarmLoop property of an Alarm never fails
 * validation.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AlarmLoopSettingsValidation : AbstractValidator<AlarmLoop>
    {
        public AlarmLoopSettingsValidation()
        {
        }
    }
}
