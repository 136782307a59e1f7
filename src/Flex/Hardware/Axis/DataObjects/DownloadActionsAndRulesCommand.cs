using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Expires null means no expiry.
    /// </summary>
    public class DownloadActionsAndRulesCommand
    {
        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }

        /// <summary>
        /// When true, skips the version comparison before downloading.
        /// </summary>
        public bool SkipVersionCheck { get; set; }
    }
}
