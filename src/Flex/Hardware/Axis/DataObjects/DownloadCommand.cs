using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Reset is applied as part of the download; Expires null means none.
    /// </summary>
    public class DownloadCommand
    {
        /// <summary>
        /// Gets or sets a value indicating whether reset controller when added.
        /// </summary>
        public bool Reset { get; set; }

        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }
    }
}
