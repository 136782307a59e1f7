using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Expires null means no expiry.
    /// </summary>
    public class DownloadDoorsCommand
    {
        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }

        /// <summary>
        /// When true, sends the doors without the version check.
        /// </summary>
        public bool SkipVersionCheck { get; set; }
    }
}
