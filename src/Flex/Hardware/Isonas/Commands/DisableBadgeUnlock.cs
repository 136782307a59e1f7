using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to disable badge unlock
    /// </summary>
    [OverrideMessageType("Command.DisableBadgeUnlock")]
    public class DisableBadgeUnlock : IsonasBaseMessage
    {

    }
}
