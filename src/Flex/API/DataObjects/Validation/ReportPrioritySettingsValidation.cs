/*
 * Holds no rules for ReportPriority, so the ReportPriority check inside
 * InputConversionTableSettingsValidation cannot add a failure.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportPrioritySettingsValidation : AbstractValidator<ReportPriority>
    {
        public ReportPrioritySettingsValidation()
        {
        }
    }
}
