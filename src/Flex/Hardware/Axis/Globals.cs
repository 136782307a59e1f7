/*
 * Defines shared constants for this hardware source: system number 5, access levels 1 through
 * 1024, and the door type key "5:Door".
 */
using System.Collections.Generic;
using System.Linq;
using static System.String;

namespace Flex.Hardware.Axis
{
    public static class Globals
    {
        public static readonly int SourceSystem = 5;
        public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 1024);
        public static readonly string DoorType = $"{SourceSystem}:Door";
    }
}
