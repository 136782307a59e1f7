/*
 * A door group marked as a gateway, sharing all behaviour with Doors.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Engage.TreeBuilder
{
    public class Gateway : Doors
    {
        public Gateway()
        {
            this.SourceSystem = Globals.SourceSystem;
            this.HardwareType = "Gateway";
        }
    }
}
