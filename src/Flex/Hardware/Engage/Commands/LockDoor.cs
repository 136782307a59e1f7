using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Lock the door (card only)
    /// </summary>
    [OverrideMessageType("Command.LockDoor")]
    public class LockDoor : EngageBaseMessage
    {
    }
}
