using Flex.EntityFrameworkCore;
using System;

namespace Flex.API.Attributes.Settings.Helpers
{
    /// <summary>
    /// Interface for converting single setting values to and from database source settings.
    /// </summary>
    internal interface ISettingsSingleValueConverter
    {
        /// <summary>
        /// Converts the specified source setting value to the destination type.
        /// </summary>
        /// <param name="sourceSetting">The source setting.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        object Convert(DRARAVANSetting sourceSetting, object defaultValue);

        /// <summary>
        /// Converts the result of the destination type to the source setting.
        /// </summary>
        /// <param name="destinationSetting">The destination setting.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        /// <returns></returns>
        bool ConvertBack(DRARAVANSetting destinationSetting, object newValue, out object oldValue);

        /// <summary>
        /// This reports whether a value equals the attribute default. Mismatched types report
        /// false.
        /// </summary>
        bool ValueIsDefault(object value, object defaultValue);
    }
}
