/*
 * SubcontrollerReader and Reader are separate leaf types. Both set the shared source system and
 * the same HardwareType "Reader", so that field alone cannot separate them.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class SubcontrollerReader : HardwareTreeItem
    {
        public SubcontrollerReader()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Reader";
        }
    }

    public class Reader : HardwareTreeItem
    {
        public Reader()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Reader";
        }
    }
}
