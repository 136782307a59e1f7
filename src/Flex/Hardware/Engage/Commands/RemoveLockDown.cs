using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Remove the lock down of the door
    /// </summary>
    [OverrideMessageType("Command.RemoveLockDown")]
    public class RemoveLockDown : EngageBaseMessage
    {
    }
}
