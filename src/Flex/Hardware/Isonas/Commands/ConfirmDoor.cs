using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Confirms that the controller is online
    /// </summary>
    [OverrideMessageType("Command.ConfirmDoor")]
    public class ConfirmDoor : IsonasBaseMessage
    {
        /// <summary>
        /// Indicates that a door controller should confirm an action
        /// </summary>
        public bool Confirm { get; set; }
    }
}
