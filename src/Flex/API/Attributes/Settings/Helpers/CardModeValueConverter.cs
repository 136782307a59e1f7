/*
 * Turns a group of stored settings into a list of card modes, each pairing a fixed key and label
 * with a multiplier read from those settings. A SettingsLoader built through the service provider
 * fills a CardModeSettings object from the source rows, and Convert copies its values into the
 * list. ConvertBack writes nothing and always returns null settings.
 */
using Flex.API.DataObjects;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Flex.API.Attributes.Settings.Helpers
{
    internal class CardModeValueConverter : ISettingsComplexTypeConverter
    {
        private readonly SettingsLoader _loader;

        public CardModeValueConverter(IServiceProvider serviceProvider)
        {
            _loader = ActivatorUtilities.CreateInstance<SettingsLoader>(serviceProvider);
        }

        /// <summary>
        /// Converts an array of settings to a single complex object type.
        /// </summary>
        /// <param name="source">The source list of settings.</param>
        /// <param name="station">The station the source settings were found.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        public object Convert(IEnumerable<DRARAVANSetting> source, string station = null, int? tenantId = null)
        {
            // A null source gives null, not an empty list.
            if (source is null)
            {
                return null;
            }

            var result = new CardModeSettings();
            // Blocks until the load finishes; the station and tenant arguments are not passed to
            // the loader.
            _loader.ExecuteAsync(source, result).GetAwaiter().GetResult();

            // The keys are fixed (0, 100, then 1 to 4), and the list keeps the order written here
            // rather than key order.
            List<CardMode> cardModes = new List<CardMode>
                                       {
                                                 new CardMode() {UniqueKey = 0, Description = "Auto", Multiplier = result.Auto},
                                                 new CardMode() { UniqueKey = 100, Description = "Corporate Mode", Multiplier = result.CorporateMode },
                                                 new CardMode() {UniqueKey = 1, Description = "Multi - 26 bit card", Multiplier = result.Multi26Bit},
                                                 new CardMode() {UniqueKey = 2, Description = "Multi - 32 bit card", Multiplier = result.Multi32Bit},
                                                 new CardMode() {UniqueKey = 3, Description = "Multi - 35 bit card", Multiplier = result.Multi35Bit},
                                                 new CardMode() {UniqueKey = 4, Description = "Multi - 37 bit card", Multiplier = result.Multi37Bit},
                                             };

            // The custom mode is added only when its multiplier is above 0; otherwise the list has
            // six entries.
            if (result.CustomMulti > 0)
            {
                cardModes.Add(new CardMode() { UniqueKey = 65536, Description = "Multi - Custom", Multiplier = result.CustomMulti });
            }

            return cardModes;
        }

        public void ConvertBack(IEnumerable<DRARAVANSetting> source, object complexType, out object settings, string station = null, int? tenantId = null)
        {
            // Nothing is converted back, so callers get null whatever complex type they pass.
            settings = null;
        }
    }
}
