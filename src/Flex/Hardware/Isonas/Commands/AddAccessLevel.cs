using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Grant the given access level to a controller
    /// </summary>
    [OverrideMessageType("Command.AddAccessLevel")]
    public class AddAccessLevel : IsonasBaseMessage
    {
        /// <summary>
        /// The door unique keys the access level applies to
        /// </summary>
        public IEnumerable<Guid> DoorReferences { get; set; }
    }
}
