/*
 * Validates ToolTip objects but registers no rules, so any ToolTip instance checked with it is
 * reported as valid.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DraravanToolTipSettingsValidation : AbstractValidator<ToolTip>
    {
        public DraravanToolTipSettingsValidation()
        {
        }
    }
}
