/*
 * A message typed "Command.DownloadCardFormats" with the shared routing, correlation and expiry
 * fields, plus a nullable Purge flag whose unset state differs from false.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download the card formats to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadCardFormats")]
    public class DownloadCardFormats : IMessage
    {
		public bool? Purge { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
