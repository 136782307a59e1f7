using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Download the time schedules to the door
    /// </summary>
    [OverrideMessageType("Command.DownloadTimeSchedules")]
    public class DownloadTimeSchedules : EngageBaseMessage
    {
    }
}
