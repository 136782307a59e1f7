using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Purge is nullable so that no value differs from false.
    /// </summary>
    public class DownloadCardFormatsCommand
    { 
        /// <summary>
        /// Gets or sets a value indicating whether purge download.
        /// </summary>
        public bool? Purge { get; set; }

        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }
    }
}
