namespace Flex.Common
{
    /// <summary>
    /// Text forms a byte array can be written in (see ByteArrayExtension.Encode).
    /// </summary>
    public enum EncodingFormat
    {
        Hex,
        Base64,
        Ascii85
    }
}
