using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Request that the controller audits its event queue
    /// </summary>
    [OverrideMessageType("Command.AuditDoor")]
    public class AuditDoor : IsonasBaseMessage
    {

    }
}
