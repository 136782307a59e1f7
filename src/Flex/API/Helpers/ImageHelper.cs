using System.IO.Abstractions;
using Flex.Common;

namespace Flex.API.Helpers;

/// <summary>
/// Tells image files apart by their first bytes.
/// </summary>
internal static class ImageHelper
{
    /// <summary>
    /// The format of the image file, or null when the file is no image that is known.
    /// </summary>
    public static ImageFormat? GetImageFormat(IFileSystem fileSystem, string path)
    {
        var format = fileSystem.File.ImageFormat(path);
        return format == ImageFormat.Unknown ? null : format;
    }

    extension(ImageFormat format)
    {
        /// <summary>The file extension that images of this format take.</summary>
        public string Extension => format switch
        {
            ImageFormat.Bmp => ".bmp",
            ImageFormat.Gif => ".gif",
            ImageFormat.Jpeg => ".jpg",
            ImageFormat.Png => ".png",
            ImageFormat.Tiff => ".tif",
            _ => string.Empty
        };
    }
}
