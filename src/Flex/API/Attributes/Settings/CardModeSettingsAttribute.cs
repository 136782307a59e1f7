/*
 * Marks a settings property whose value is converted by CardModeValueConverter, otherwise behaving
 * like SettingsAttribute.
 */
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.Attributes.Settings
{
    internal class CardModeSettingsAttribute : SettingsAttribute
    {
        public CardModeSettingsAttribute()
        {
            ValueConverter = typeof(CardModeValueConverter);
        }
    }
}
