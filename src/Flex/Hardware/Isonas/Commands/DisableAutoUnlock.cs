using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to disable auto unlock
    /// </summary>
    [OverrideMessageType("Command.DisableAutoUnlock")]
    public class DisableAutoUnlock : IsonasBaseMessage
    {

    }
}
