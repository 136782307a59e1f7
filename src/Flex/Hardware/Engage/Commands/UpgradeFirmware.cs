using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Upgrade the firmware of a gateway, of its locks, or both
    /// </summary>
    [OverrideMessageType("Command.UpgradeFirmware")]
    public class UpgradeFirmware : EngageBaseMessage
    {
        public bool UpdateGatewayFirmware { get; set; }
        public bool UpdateLockFirmware { get; set; }
    }
}
