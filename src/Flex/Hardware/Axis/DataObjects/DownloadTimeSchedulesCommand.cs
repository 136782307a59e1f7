using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Expires null means no expiry.
    /// </summary>
    public class DownloadTimeSchedulesCommand
    {
        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }
    }
}
