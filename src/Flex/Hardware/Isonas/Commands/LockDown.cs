using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to lock the door down
    /// </summary>
    [OverrideMessageType("Command.LockDown")]
    public class LockDown : IsonasBaseMessage
    {

    }
}
