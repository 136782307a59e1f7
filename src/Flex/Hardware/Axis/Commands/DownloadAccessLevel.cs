/*
 * Same shape as AddAccessLevel: the shared Axis fields plus a DoorReferences list of door
 * identifiers.
 */
using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    [OverrideMessageType("Command.DownloadAccessLevel")]
    public class DownloadAccessLevel : AxisBaseMessage
    {
        public IEnumerable<Guid> DoorReferences { get; set; }
    }
}
