using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Unlock the door for the duration
    /// </summary>
    [OverrideMessageType("Command.MomentaryUnlock")]
    public class MomentaryUnlock : EngageBaseMessage
    {
    }
}
