/*
 * Leaf tree node for an ASSA door, tagged with source system 1.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Assa.TreeBuilder;

public class Door : HardwareTreeItem
{
    public Door()
    {
        SourceSystem = Globals.SourceSystem;
        HardwareType = "Door";
    }
}
