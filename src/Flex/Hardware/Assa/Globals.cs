/*
 * Constants shared by the ASSA hardware code: source system, access-level range 1–1024, and door
 * type.
 */
namespace Flex.Hardware.Assa;

public static class Globals
{
    static public readonly int SourceSystem = 1;
    static public readonly IEnumerable<int> AccessLevelRange
        = Enumerable.Range(1, 1024);

    /// <summary>
    /// Gives "1:Door"; SourceSystem must stay declared above this field so that it is set first,
    /// otherwise this would read "0:Door".
    /// </summary>
    static public readonly string DoorType = $"{SourceSystem}:Door";

}
