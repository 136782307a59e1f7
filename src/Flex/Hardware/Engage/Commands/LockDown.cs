using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Lock the door down
    /// </summary>
    [OverrideMessageType("Command.LockDown")]
    public class LockDown : EngageBaseMessage
    {
    }
}
