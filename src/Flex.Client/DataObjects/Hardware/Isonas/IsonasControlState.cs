/*
 * Plain set of five independent boolean flags with no logic of its own; each one defaults to
 * false.
 */
namespace Flex.Client.DataObjects.Hardware.Isonas
{
    public class IsonasControlState
    {
        public bool FirstCardUnlock { get; set; }
        public bool AutoUnlock { get; set; }
        public bool CardOrPin { get; set; }
        public bool Confirm { get; set; }
        public bool Decommission { get; set; }
    }
}
