using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Downloads all credentials; Expires null means no expiry.
    /// </summary>
    public class DownloadCredentialsCommand
    {
        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }
    }
}
