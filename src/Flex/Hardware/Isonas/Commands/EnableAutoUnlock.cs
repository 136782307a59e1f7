using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to enable auto unlock
    /// </summary>
    [OverrideMessageType("Command.EnableAutoUnlock")]
    public class EnableAutoUnlock : IsonasBaseMessage
    {

    }
}
