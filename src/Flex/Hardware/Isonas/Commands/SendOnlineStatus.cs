using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Request the online status of the controllers
    /// </summary>
    [OverrideMessageType("Command.SendOnlineStatus")]
    public class SendOnlineStatus : IsonasBaseMessage
    {

    }
}
