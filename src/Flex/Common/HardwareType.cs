namespace Flex.Common;

/// <summary>
/// The kind of a hardware point, as transactions store it (PointType) and as the low five bits of
/// a <see cref="PackedAddress"/> carry it.
/// </summary>
public enum HardwareType
{
    None = 0,
    Server = 1,
    HID,
    Reader,
    Door,
    ElevatorReader,
    HidReader,
    TimeSchedule,
    InputPoint,
    OutputPoint,
    MonitorPointGroup,
    IsonasController,

    // The controller (panel) as the hardware part names it.
    Panel = Server,

    // The names Mercury's handlers give the points they address.
    Controller = Server,
    Port = Door,
    Monitor = InputPoint,
    Output = OutputPoint
}
