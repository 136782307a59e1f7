using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to upgrade its firmware
    /// </summary>
    [OverrideMessageType("Command.UpgradeFirmware")]
    public class UpgradeFirmware : IsonasBaseMessage
    {

    }
}
