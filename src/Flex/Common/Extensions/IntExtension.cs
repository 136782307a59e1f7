namespace Flex.Common.Extensions;

public static class IntExtension
{
    /// <summary>
    /// The Flex hardware type ("0:Door", as the Flex_Hardware view names it) of a Mercury packed
    /// address; null for a kind that has none.
    /// </summary>
    public static string ToFlexHardwareType(this int packedAddress)
    {
        PackedAddress.Decode(packedAddress, out HardwareType hardwareType, out _, out _, out _, out _);
        return hardwareType switch
        {
            HardwareType.Server => "0:Controller",
            HardwareType.Door => "0:Door",
            HardwareType.ElevatorReader => "0:Elevator",
            HardwareType.Reader or HardwareType.HidReader => "0:Reader",
            HardwareType.InputPoint => "0:Input",
            HardwareType.OutputPoint => "0:Output",
            HardwareType.MonitorPointGroup => "0:MonitorPointGroup",
            HardwareType.TimeSchedule => "0:TimeSchedule",
            _ => null,
        };
    }
}
