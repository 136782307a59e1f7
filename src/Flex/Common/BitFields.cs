namespace Flex.Common;

public static class BitFields
{
    /// <summary>
    /// The bits of value that field describes: its high byte is the offset of the lowest bit, its low
    /// byte the number of bits (e.g. 0x0403 is bits 4 to 6).
    /// </summary>
    public static uint GetDWordBits(uint value, int field)
    {
        var offset = (field >> 8) & 0xFF;
        var width = field & 0xFF;
        var mask = width >= 32 ? uint.MaxValue : (1u << width) - 1;
        return (value >> offset) & mask;
    }
}
