using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to enable badge unlock
    /// </summary>
    [OverrideMessageType("Command.EnableBadgeUnlock")]
    public class EnableBadgeUnlock : IsonasBaseMessage
    {

    }
}
