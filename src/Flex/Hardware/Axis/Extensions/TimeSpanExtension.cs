using Flex.Common.Remoting;
using System;

namespace Flex.Hardware.Axis.Extensions
{
    /// <summary>
    /// Converts durations to the SOAP duration text used by the driver.
    /// </summary>
    public static class TimeSpanExtension
    {
        /// <summary>
        /// Converts the specified object to soap duration.
        /// </summary>
        /// <param name="self">The self object.</param>
        /// <returns>The soap duration string, e.g. P0Y0M0DT00H00M00.000S.</returns>
        public static string ToSoapDuration(this TimeSpan? self)
        {
            // Null becomes an empty string, not a zero duration.
            return self is null
                       ? string.Empty
                       : SoapDuration.ToString(self.Value);
        }
    }
}
