using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Refresh the status of the site's devices
    /// </summary>
    [OverrideMessageType("Command.RefreshSiteStatus")]
    public class RefreshSiteStatus : EngageBaseMessage
    {
    }
}
