/*
 * Marks a settings property whose value is converted by CardholderTypeValueConverter, otherwise
 * behaving as a plain SettingsAttribute.
 */
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.Attributes.Settings
{
    internal class CardholderTypeSettingsAttribute : SettingsAttribute
    {
        public CardholderTypeSettingsAttribute()
        {
            ValueConverter = typeof(CardholderTypeValueConverter);
        }
    }
}
