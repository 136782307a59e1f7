/*
 * Shared constants for this hardware source; the door type key joins the system number and "Door",
 * giving "9:Door".
 */
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.Isonas
{
    public static class Globals
    {
        public static readonly int SourceSystem = 9;
        public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 1024);
        public static readonly string DoorType = $"{SourceSystem}:Door";
    }
}
