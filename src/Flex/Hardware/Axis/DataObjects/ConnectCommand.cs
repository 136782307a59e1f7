using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Connect request options; Expires null means no expiry is set.
    /// </summary>
    public class ConnectCommand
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
