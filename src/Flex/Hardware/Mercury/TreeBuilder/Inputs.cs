/*
 * SubcontrollerInput and Input are separate leaf types. Both carry the same source system and the
 * HardwareType "Input", so that field alone does not tell them apart.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class SubcontrollerInput : HardwareTreeItem
    {
        public SubcontrollerInput()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Input";
        }
    }

    public class Input : HardwareTreeItem
    {
        public Input()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Input";
        }
    }
}
