/*
 * Leaf tree node for a single door, tagged with the Engage source system.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Engage.TreeBuilder
{
    public class Door : HardwareTreeItem
    {
        public Door()
        {
            this.SourceSystem = Globals.SourceSystem;
            this.HardwareType = "Door";
        }
    }
}
