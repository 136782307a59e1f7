using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to lock the door
    /// </summary>
    [OverrideMessageType("Command.LockDoor")]
    public class LockDoor : IsonasBaseMessage
    {

    }
}
