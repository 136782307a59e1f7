/*
 * DoorReferences carries the keys of the doors whose relations to the level were removed, or null
 * when no list is given.
 */
using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Sent as "Command.RemoveAccessLevel".
    /// </summary>
    [OverrideMessageType("Command.RemoveAccessLevel")]
    public class RemoveAccessLevel : AxisBaseMessage
    {
        public IEnumerable<Guid> DoorReferences { get; set; }
    }
}
