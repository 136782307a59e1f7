using Flex.EntityFrameworkCore;

namespace Flex.API.Attributes.Settings.Helpers
{
    /// <summary>
    /// Converts integer settings to and from the destination setting.
    /// </summary>
    internal class IntValueConverter : ISettingsSingleValueConverter
    {
        /// <summary>
        /// Converts the specified source setting value to an integer.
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

            // The raw ValueSetting1 is returned as is, with no range check.
            return sourceSetting.ValueSetting1;
        }

        /// <summary>
        /// Converts the integer back to the destination setting and indicates the value differences.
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

            // Only a boxed int is accepted. A long or short is not an int and is ignored, with
            // false returned.
            if (newValue is int)
            {
                int newValueLcl = (int)newValue;
                oldValue = destinationSetting.ValueSetting1;
                destinationSetting.ValueSetting1 = newValueLcl;

                // This reports a change only when the stored number differs from the new one.
                return !(System.Convert.ToInt32(oldValue) == newValueLcl);
            }

            return false;
        }

        /// <summary>
        /// This is true only when both objects are ints with the same value.
        /// </summary>
        public bool ValueIsDefault(object value, object defaultValue)
        {
            bool result = false;
            if (value is int)
            {
                int tmp = (int)value;
                if (defaultValue is int)
                {
                    int tmp2 = (int)defaultValue;
                    result = tmp == tmp2;
                }
            }

            return result;
        }
    }
}
