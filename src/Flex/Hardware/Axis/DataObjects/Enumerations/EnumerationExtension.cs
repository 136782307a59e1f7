using System;

namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    public static class EnumerationExtension
    {
        /// <summary>
        /// The value that a setting's text names or numbers; null when the text is empty or names
        /// no value.
        /// </summary>
        public static T? ToEnum<T>(this string value) where T : struct, Enum
        {
            return Enum.TryParse<T>(value, true, out var result) ? result : null;
        }
    }
}
