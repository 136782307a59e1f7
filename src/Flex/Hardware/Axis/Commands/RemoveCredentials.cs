/*
 * A message typed "Command.RemoveCredentials" that carries all keycard ids in one array. The
 * delete handler sends it with Tag and Station 0, even when the array is empty.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Remove the credentials from the controllers
    /// </summary>
    [OverrideMessageType("Command.RemoveCredentials")]
    public class RemoveCredentials : IMessage
    {
		public int[] KeycardIds { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
