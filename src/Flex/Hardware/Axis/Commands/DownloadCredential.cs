/*
 * A message typed "Command.DownloadCredential" that names a single keycard by its integer id, with
 * the shared routing, correlation and expiry fields.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download one credential to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadCredential")]
    public class DownloadCredential : IMessage
    {
		public int KeycardId { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
