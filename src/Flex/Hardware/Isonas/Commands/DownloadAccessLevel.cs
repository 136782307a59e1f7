using System;
using System.Collections.Generic;
using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Download the given access level to the controllers
    /// </summary>
    [OverrideMessageType("Command.DownloadAccessLevel")]
    public class DownloadAccessLevel : IsonasBaseMessage
    {
        /// <summary>
        /// The door unique keys the access level applies to
        /// </summary>
        public IEnumerable<Guid> DoorReferences { get; set; }
    }
}
