using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// Downloads a single credential by its integer id.
    /// </summary>
    public class DownloadCredentialCommand
    {
        /// <summary>
        /// An integer id, unlike the Guid keys used elsewhere.
        /// </summary>
        public int CredentialId { get; set; }

        /// <summary>
        /// Gets or sets a value idicating when the command expires.
        /// </summary>
        public DateTime? Expires { get; set; }
    }
}
