using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Download the door's settings
    /// </summary>
    [OverrideMessageType("Command.DownloadDoorSettings")]
    public class DownloadDoorSettings : EngageBaseMessage
    {
    }
}
