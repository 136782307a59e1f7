namespace Flex.Common;

public static partial class PackedAddress
{
    /// <summary>
    /// The camera number of an alarm's display code (bits 10-20); -1 for none (0 or -1).
    /// </summary>
    public static int DecodeCameraNumber(long displayCode) =>
        displayCode == -1 || displayCode == 0 ? -1 : (int)((displayCode >> 10) & 0x07FF);
}
