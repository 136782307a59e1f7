using Flex.EntityFrameworkCore;

namespace Flex.API.Attributes.Settings.Helpers
{
    /// <summary>
    /// Booleans are stored in ValueSetting1. Any non-zero value reads as true, and writes store 1
    /// or 0.
    /// </summary>
    internal class BoolValueConverter : ISettingsSingleValueConverter
    {
        /// <summary>
        /// Converts the specified source setting value to a boolean.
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

            // Values such as 2 or -1 read as true, so reading and then writing normalizes them to
            // 1.
            return sourceSetting.ValueSetting1 != 0 ? true : false;
        }

        /// <summary>
        /// Converts the boolean back to the destination setting and indicates the value differences.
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

            // A value that is not a bool leaves the setting unchanged and reports no change.
            if (newValue is bool)
            {
                bool newValueLcl = (bool)newValue;
                oldValue = destinationSetting.ValueSetting1;
                destinationSetting.ValueSetting1 = newValueLcl ? 1 : 0;

                // This returns true only when the stored truth value differs. Rewriting 5 as true
                // counts as no change, even though the stored value becomes 1.
                return !(System.Convert.ToBoolean(oldValue) == newValueLcl);
            }

            return false;
        }

        /// <summary>
        /// This is true only when both the value and the default are bools and they are equal. Any
        /// other type gives false.
        /// </summary>
        public bool ValueIsDefault(object value, object defaultValue)
        {
            bool result = false;
            if (value is bool)
            {
                bool tmp = (bool)value;
                if (defaultValue is bool)
                {
                    bool tmp2 = (bool)defaultValue;
                    result = tmp == tmp2;
                }
            }

            return result;
        }
    }
}
