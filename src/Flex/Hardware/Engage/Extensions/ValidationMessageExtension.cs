using System;

namespace Flex.Hardware.Engage.Extensions
{
    public static class ValidationMessageExtension
    {
        /// <summary>
        /// The text of a failure that stops the request.
        /// </summary>
        public static string AsError(this string message)
        {
            return message;
        }

        /// <summary>
        /// The text followed by the reason for it, on a line of its own.
        /// </summary>
        public static string AsReason(this string message, string reason)
        {
            return string.IsNullOrEmpty(reason) ? message : $"{message}{Environment.NewLine}{reason}";
        }
    }
}
