using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Expires null means no expiry.
    /// </summary>
    public class DownloadAccessLevelsCommand
    { 
        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }

        /// <summary>
        /// When true, the download is sent even if the version would otherwise say it is current.
        /// </summary>
        public bool SkipVersionCheck { get; set; }
    }
}
