using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Download one credential to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadCredential")]
    public class DownloadCredential : IsonasBaseMessage
    {
        public int KeycardId { get; set; }
        public int OriginalPIN { get; set; }
    }
}
