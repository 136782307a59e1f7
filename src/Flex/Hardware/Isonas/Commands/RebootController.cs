using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to reboot
    /// </summary>
    [OverrideMessageType("Command.RebootController")]
    public class RebootController : IsonasBaseMessage
    {

    }
}
