using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Unlock the door
    /// </summary>
    [OverrideMessageType("Command.UnlockDoor")]
    public class UnlockDoor : EngageBaseMessage
    {
    }
}
