/*
 * A leaf tree item for a door, tagged with this source system and type "Door".
 */
using Flex.Hardware.DataObjects;
using Newtonsoft.Json;

namespace Flex.Hardware.Axis.TreeBuilder
{
    public class Door : HardwareTreeItem
    {
        public Door()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Door";
        }
    }
}
