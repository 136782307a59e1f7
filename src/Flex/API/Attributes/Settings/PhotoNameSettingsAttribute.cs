/*
 * Marks a settings property whose value is converted by PhotoSettingsValueConverter, with all
 * other behavior inherited from SettingsAttribute.
 */
using Flex.API.Attributes.Settings.Helpers;
using Flex.EntityFrameworkCore;
using LinqKit;

namespace Flex.API.Attributes.Settings
{
    internal class PhotoNameSettingsAttribute : SettingsAttribute
    {
        public PhotoNameSettingsAttribute()
        {
            ValueConverter = typeof(PhotoSettingsValueConverter);
        }
    }
}
