/*
 * Identifies image file types from their leading signature bytes.
 */
namespace Flex.Common;

public enum ImageFormat
{
    Unknown,
    Bmp,
    Gif,
    Jpeg,
    Png,
    Tiff
}

/// <summary>
/// Recognises an image file by the signature in its first bytes.
/// </summary>
public static class ImageFileFormat
{
    public const ImageFormat UnknownFormat = ImageFormat.Unknown;

    public static ImageFormat GetImageFormat(byte[] bytes)
    {
        // Input shorter than a signature never matches, so short or empty arrays fall through to
        // Unknown.
        bool StartsWith(params byte[] signature) => bytes.Length >= signature.Length && bytes.Take(signature.Length).SequenceEqual(signature);

        if (StartsWith(0x42, 0x4D)) return ImageFormat.Bmp;
        if (StartsWith(0x47, 0x49, 0x46, 0x38)) return ImageFormat.Gif;
        if (StartsWith(0xFF, 0xD8, 0xFF)) return ImageFormat.Jpeg;
        if (StartsWith(0x89, 0x50, 0x4E, 0x47)) return ImageFormat.Png;
        // TIFF has two signatures, one per byte order: little-endian "II" and big-endian "MM".
        if (StartsWith(0x49, 0x49, 0x2A, 0x00) || StartsWith(0x4D, 0x4D, 0x00, 0x2A)) return ImageFormat.Tiff;
        return UnknownFormat;
    }
}
