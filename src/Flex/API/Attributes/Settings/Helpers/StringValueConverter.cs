using Flex.EntityFrameworkCore;

namespace Flex.API.Attributes.Settings.Helpers
{
    /// <summary>
    /// Converts string settings to and from the destination setting.
    /// </summary>
    internal class StringValueConverter : ISettingsSingleValueConverter
    {
        /// <summary>
        /// Converts the specified source setting value to the destination type.
        /// </summary>
        /// <param name="sourceSetting">The source setting.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public object Convert(DRARAVANSetting sourceSetting, object defaultValue)
        {
            if (sourceSetting is null)
            {
                return defaultValue;
            }

            // A row whose text is null still falls back to the default. An empty string is
            // returned as is.
            return sourceSetting.StringSetting1 ?? defaultValue;
        }

        /// <summary>
        /// Converts the result of the destination type to the source setting.
        /// </summary>
        /// <param name="destinationSetting">The destination setting.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        /// <returns></returns>
        public bool ConvertBack(DRARAVANSetting destinationSetting, object newValue, out object oldValue)
        {
            oldValue = null;
            if (destinationSetting is null)
            {
                return false;
            }

            // Only strings are written. A null newValue is not a string, so it never clears the
            // stored text.
            if (newValue is string)
            {
                string newValueLcl = (string)newValue;
                oldValue = destinationSetting.StringSetting1;
                destinationSetting.StringSetting1 = newValueLcl;

                // This uses ordinal comparison. A stored null versus a new "" counts as a change,
                // because ToString(null) is null.
                return System.Convert.ToString(oldValue) != newValueLcl;
            }

            return false;
        }

        /// <summary>
        /// This is true only when both are strings and they are equal, compared ordinally.
        /// </summary>
        public bool ValueIsDefault(object value, object defaultValue)
        {
            bool result = false;
            if (value is string)
            {
                string tmp = (string)value;
                if (defaultValue is string)
                {
                    string tmp2 = (string)defaultValue;
                    result = tmp == tmp2;
                }
            }

            return result;
        }
    }
}
