using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Download the credentials to the door
    /// </summary>
    [OverrideMessageType("Command.DownloadCredentials")]
    public class DownloadCredentials : EngageBaseMessage
    {
    }
}
