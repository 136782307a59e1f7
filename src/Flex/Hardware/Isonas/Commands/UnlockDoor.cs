using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to unlock the door
    /// </summary>
    [OverrideMessageType("Command.UnlockDoor")]
    public class UnlockDoor : IsonasBaseMessage
    {

    }
}
