/*
 * Maps stored settings to a sorted dictionary of cardholder type codes and names, and maps such a
 * dictionary back. Convert fills CardholderTypeSettings through a SettingsLoader, then pairs the
 * six built-in codes 0 to 5 with fixed names and the custom codes 6 to 10 with the loaded names.
 * ConvertBack reloads the same settings object from the source rows and then overwrites only the
 * custom names found in the given dictionary, handing the object back through the out parameter.
 */
using Flex.API.DataObjects.Settings.Helpers;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Flex.API.Attributes.Settings.Helpers
{
    internal class CardholderTypeValueConverter : ISettingsComplexTypeConverter
    {
        private readonly SettingsLoader _loader;

        public CardholderTypeValueConverter(IServiceProvider serviceProvider)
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
            if (source is null)
            {
                return null;
            }

            var result = new CardholderTypeSettings();
            // Blocks on the load; station and tenant are not used.
            _loader.ExecuteAsync(source, result).GetAwaiter().GetResult();

            // The SortedDictionary orders entries by code, so the built-in names come before the
            // five custom ones.
            return new SortedDictionary<int, string>
                    {
                        {(Int32)DefinedCardholderTypes.Normal, "Normal"},
                        {(Int32)DefinedCardholderTypes.Visitor, "Visitor"},
                        {(Int32)DefinedCardholderTypes.Temp, "Temp"},
                        {(Int32)DefinedCardholderTypes.Disable, "Disable"},
                        {(Int32)DefinedCardholderTypes.Contractor, "Contractor"},
                        {(Int32)DefinedCardholderTypes.Vendor, "Vendor"},
                        {(Int32)DefinedCardholderTypes.Custom0, result.CustomPersonType0},
                        {(Int32)DefinedCardholderTypes.Custom1, result.CustomPersonType1},
                        {(Int32)DefinedCardholderTypes.Custom2, result.CustomPersonType2},
                        {(Int32)DefinedCardholderTypes.Custom3, result.CustomPersonType3},
                        {(Int32)DefinedCardholderTypes.Custom4, result.CustomPersonType4}
                    };
        }

        /// <summary>
        /// Converts a complex type from the cache object to the database source setting.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="complexType">Type of the complex.</param>
        /// <param name="personnelTypeSettings">The source setting.</param>
        /// <param name="station">Name of the station.</param>
        /// <param name="tenantId">The station identifier.</param>
        public void ConvertBack(
            IEnumerable<DRARAVANSetting> source,
            object complexType,
            out object personnelTypeSettings,
            string station = null,
            int? tenantId = null)
        {
            // A null complex type yields null settings and skips the load.
            if (complexType is null)
            {
                personnelTypeSettings = null;
                return;
            }

            // Loading first keeps the stored value of any custom name the dictionary leaves out;
            // for example, a dictionary holding only key 7 changes CustomPersonType1 and leaves
            // the other four as loaded.
            personnelTypeSettings = new CardholderTypeSettings();
            _loader.ExecuteAsync(source, personnelTypeSettings).GetAwaiter().GetResult();

            // Any other type of complex value returns the loaded settings unchanged.
            if (complexType is SortedDictionary<int, string> typeDict)
            {
                foreach (var entry in typeDict)
                {
                    // Keys 0 to 5, and any key above 10, match no case and are ignored, so the
                    // built-in names cannot be renamed this way.
                    switch (entry.Key)
                    {
                        case (int)DefinedCardholderTypes.Custom0:
                            ((CardholderTypeSettings)personnelTypeSettings).CustomPersonType0 = entry.Value;
                            break;
                        case (Int32)DefinedCardholderTypes.Custom1:
                            ((CardholderTypeSettings)personnelTypeSettings).CustomPersonType1 = entry.Value;
                            break;
                        case (Int32)DefinedCardholderTypes.Custom2:
                            ((CardholderTypeSettings)personnelTypeSettings).CustomPersonType2 = entry.Value;
                            break;
                        case (Int32)DefinedCardholderTypes.Custom3:
                            ((CardholderTypeSettings)personnelTypeSettings).CustomPersonType3 = entry.Value;
                            break;
                        case (Int32)DefinedCardholderTypes.Custom4:
                            ((CardholderTypeSettings)personnelTypeSettings).CustomPersonType4 = entry.Value;
                            break;
                    }
                }
            }
        }
    }
}
