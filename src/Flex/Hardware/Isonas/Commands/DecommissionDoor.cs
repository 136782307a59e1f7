using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Take the controller out of service, or back into it
    /// </summary>
    [OverrideMessageType("Command.DecommissionDoor")]
    public class DecommissionDoor : IsonasBaseMessage
    {
        public bool Decommission { get; set; }
    }
}
