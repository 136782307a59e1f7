/*
 * Marks a settings property whose value is converted by HardwareTabsSettingsValueConverter; the
 * remaining behavior comes unchanged from SettingsAttribute.
 */
using Flex.API.Attributes.Settings.Helpers;
using Flex.EntityFrameworkCore;
using LinqKit;

namespace Flex.API.Attributes.Settings
{
    internal class HardwareTabsSettingsAttribute : SettingsAttribute
    {
        public HardwareTabsSettingsAttribute()
        {
            ValueConverter = typeof(HardwareTabsSettingsValueConverter);
        }
    }
}
