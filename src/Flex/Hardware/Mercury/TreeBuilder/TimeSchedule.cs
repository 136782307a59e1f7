/*
 * Declares a time schedule leaf node tagged with the shared source system and the HardwareType
 * "TimeSchedule".
 */
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class TimeSchedule : Flex.Hardware.DataObjects.HardwareTreeItem
    {
        public TimeSchedule()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "TimeSchedule";
        }
    }
}
