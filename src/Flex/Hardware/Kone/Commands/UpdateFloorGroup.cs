using Flex.Relay;

namespace Flex.Hardware.Kone.Commands
{
    /// <summary>
    /// Tells the elevator system's interface (queue oo.kone.cmds) that the floor groups of the
    /// access levels changed.
    /// </summary>
    public class UpdateFloorGroup : IMessage
    {
        public int Tag { get; set; }

        public int Station { get; set; }

        public string CorrelationId { get; set; }
    }
}
