/*
 * Converts a DateTime to the 8 bytes of its Ticks in machine byte order, and measures elapsed time
 * since it against local Now.
 */
namespace Flex.Common
{
    using System;

    internal static class DateTimeExtension
    {
        public static byte[] GetBytes(this DateTime self)
        {
            return BitConverter.GetBytes(self.Ticks);
        }

        public static TimeSpan BetweenNowAndThen(this DateTime self)
        {
            return DateTime.Now - self;
        }
    }
}
