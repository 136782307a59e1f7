using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Remove the given access level from the controllers
    /// </summary>
    [OverrideMessageType("Command.RemoveAccessLevel")]
    public class RemoveAccessLevel : IsonasBaseMessage
    {
        /// <summary>
        /// The door unique keys the access level applies to
        /// </summary>
        public IEnumerable<Guid> DoorReferences { get; set; }
    }
}
