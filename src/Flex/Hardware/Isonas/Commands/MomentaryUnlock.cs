using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to unlock the door for the duration
    /// </summary>
    [OverrideMessageType("Command.MomentaryUnlock")]
    public class MomentaryUnlock : IsonasBaseMessage
    {

    }
}
