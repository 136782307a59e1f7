namespace Flex.Common;

/// <summary>
/// One number for a hardware point: site in bits 25 and up, controller in bits 17-24, the SIO or
/// point number in bits 9-16, the port in bits 5-8 and the <see cref="HardwareType"/> in bits 0-4
/// (site 2, controller 3 of a server: 0x4060001).
/// </summary>
public static class PackedAddress
{
    /// <summary>
    /// The camera number of an alarm's display code (bits 10-20); -1 for none (0 or -1).
    /// </summary>
    public static int DecodeCameraNumber(long displayCode) =>
        displayCode == -1 || displayCode == 0 ? -1 : (int)((displayCode >> 10) & 0x07FF);

    /// <summary>The hardware types whose address names a door.</summary>
    public static readonly HardwareType[] DoorTypes = { HardwareType.Reader, HardwareType.Door, HardwareType.ElevatorReader, HardwareType.HidReader };

    public static long Encode(HardwareType type, int site, int controller, int point = 0, int port = 0) =>
        ((long)site << 25) | ((long)(controller & 0xFF) << 17) | ((long)(point & 0xFF) << 9) | ((long)(port & 0xF) << 5) | ((long)type & 0x1F);

    public static void Decode(long address, out HardwareType type, out int site, out int controller, out int point, out int port)
    {
        type = (HardwareType)(address & 0x1F);
        port = (int)((address >> 5) & 0xF);
        point = (int)((address >> 9) & 0xFF);
        controller = (int)((address >> 17) & 0xFF);
        site = (int)(address >> 25);
    }

    /// <summary>
    /// An address beyond the 32 bits of this layout (or negative), which other source systems write:
    /// it is not decoded.
    /// </summary>
    public static bool IsExtended(long address) => address < 0 || address > int.MaxValue;

    /// <summary>The address as "site.controller.point.port".</summary>
    public static string ToString(long address)
    {
        Decode(address, out _, out var site, out var controller, out var point, out var port);
        return $"{site}.{controller}.{point}.{port}";
    }
}
