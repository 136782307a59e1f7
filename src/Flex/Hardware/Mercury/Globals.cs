using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.Mercury;

/// <summary>
/// Class Globals.
/// </summary>
public static class Globals
{
    /// <summary>
    /// The source system
    /// </summary>
    public static readonly int SourceSystem = 0;

    /// <summary>
    /// The access level range
    /// </summary>
    public static readonly IEnumerable<int> AccessLevelRange = Enumerable.Range(1, 255);

    /// <summary>
    /// The controller
    /// </summary>
    public static readonly string ControllerType = $"{SourceSystem}:Controller";

    /// <summary>
    /// The door
    /// </summary>
    public static readonly string DoorType = $"{SourceSystem}:Door";

    /// <summary>
    /// The elevator
    /// </summary>
    public static readonly string ElevatorType = $"{SourceSystem}:Elevator";

    /// <summary>
    /// The input
    /// </summary>
    public static readonly string InputType = $"{SourceSystem}:Input";

    /// <summary>
    /// The secured area
    /// </summary>
    public static readonly string SecuredAreaType = $"{SourceSystem}:SecuredArea";

    /// <summary>
    /// The monitor point group
    /// </summary>
    public static readonly string MonitorPointGroupType = $"{SourceSystem}:MonitorPointGroup";

    /// <summary>
    /// The output
    /// </summary>
    public static readonly string OutputType = $"{SourceSystem}:Output";


    /// <summary>
    /// The floor group
    /// </summary>
    public static readonly string FloorGroup = $"{SourceSystem}:FloorGroup";
}
