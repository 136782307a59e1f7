/*
 * Range-checks three SiteDriver values with inclusive bounds; no condition is attached, so these
 * rules apply on every validation.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SiteDriverSettingsValidation : AbstractValidator<SiteDriver>
    {
        public SiteDriverSettingsValidation()
        {
            RuleFor(p => p.CommandsTimer).GreaterThanOrEqualTo(0).LessThanOrEqualTo(30);
            RuleFor(p => p.DownloadTimer).GreaterThanOrEqualTo(0).LessThanOrEqualTo(600);
            // For example, 0 and 86400 pass, while -1 or 86401 each produce a failure for
            // Peripheral.
            RuleFor(p => p.Peripheral).GreaterThanOrEqualTo(0).LessThanOrEqualTo(86400);
        }
    }
}
