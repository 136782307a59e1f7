/*
 * Constants for this hardware integration; KioskType and FloorGroup embed SourceSystem, giving
 * "12:Kiosk" and "12:FloorGroup".
 */
namespace Flex.Hardware.Kone
{
    public static class Globals
    {
        public static readonly int SourceSystem = 12;

        /// <summary>
        /// Enumerable.Range takes a start and a count, so this yields 1 through 1024 inclusive.
        /// </summary>
        public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 1024);

        public static readonly string KioskType = $"{SourceSystem}:Kiosk";

        public static readonly string FloorGroup = $"{SourceSystem}:FloorGroup";
    }
}
