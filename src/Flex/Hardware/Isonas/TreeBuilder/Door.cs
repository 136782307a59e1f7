/*
 * A hardware tree leaf that tags itself with the shared system number and the type "Door".
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Isonas.TreeBuilder
{
    public class Door : HardwareTreeItem
    {
        public Door() : base()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Door";
        }
    }
}
