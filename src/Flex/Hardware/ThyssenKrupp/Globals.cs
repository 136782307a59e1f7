/*
 * Holds shared constants: source system 10, access levels 1 through 1024, and the type strings
 * "10:Kiosk" and "10:FloorGroup".
 */
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.ThyssenKrupp
{
    public static class Globals
    {
        public static readonly int SourceSystem = 10;
        public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 1024);
        public static readonly string KioskType = $"{SourceSystem}:Kiosk";
        public static readonly string FloorGroup = $"{SourceSystem}:FloorGroup";
    }
}
