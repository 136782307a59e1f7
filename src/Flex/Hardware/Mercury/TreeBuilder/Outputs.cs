/*
 * SubcontrollerOutput and Output are separate leaf types. Both set the shared source system and
 * the same HardwareType "Output", so that field alone cannot separate them.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class SubcontrollerOutput : HardwareTreeItem
    {
        public SubcontrollerOutput()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Output";
        }
    }

    public class Output : HardwareTreeItem
    {
        public Output()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Output";
        }
    }
}
