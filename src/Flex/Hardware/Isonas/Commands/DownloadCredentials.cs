using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Download all credentials to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadCredentials")]
    public class DownloadCredentials : IsonasBaseMessage
    {

    }
}
