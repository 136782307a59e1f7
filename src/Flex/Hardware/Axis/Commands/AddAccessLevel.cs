/*
 * Carries the shared Axis message fields plus the door identifiers held in DoorReferences.
 */
using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    [OverrideMessageType("Command.AddAccessLevel")]
    public class AddAccessLevel : AxisBaseMessage
    {
        public IEnumerable<Guid> DoorReferences { get; set; }
        
    }
}
