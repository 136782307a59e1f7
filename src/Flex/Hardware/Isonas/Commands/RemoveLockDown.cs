using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to remove the lock down
    /// </summary>
    [OverrideMessageType("Command.RemoveLockDown")]
    public class RemoveLockDown : IsonasBaseMessage
    {

    }
}
