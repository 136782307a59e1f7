using Flex.Common;

namespace System.IO.Abstractions;

public static class IFileExtensions
{
    /// <summary>
    /// Only the first 10 bytes are read to recognise the format; a shorter file leaves the rest of
    /// the buffer zero.
    /// </summary>
    public static Flex.Common.ImageFormat ImageFormat(this IFile self, string filename)
    {
        byte[] buffer = new byte[10];

        try
        {
            using FileSystemStream fs = self.OpenRead(filename);
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
        }
        catch (UnauthorizedAccessException)
        {
            // Files that cannot be opened for lack of permission are reported as unknown format
            // rather than throwing; other IO errors still propagate.
            return Flex.Common.ImageFileFormat.UnknownFormat;
        }

        return ImageFileFormat.GetImageFormat(buffer);
    }

    /// <summary>
    /// DO NOT USE THIS WHEN YOU KNOW THE FILESIZE!! This will put the file into a memorystream and create a byte array of the same size which doubles memory usage!!
    /// </summary>
    /// <param name="self"></param>
    /// <param name="filePath"></param>
    /// <param name="fileAccess"></param>
    /// <param name="shareMode"></param>
    /// <returns></returns>
    /// <exception cref="FileNotFoundException"></exception>
    public static byte[] SharedReadAllBytes(this IFile self, string filePath, FileAccess fileAccess = FileAccess.Read, FileShare shareMode = FileShare.ReadWrite)
    {
        // Opens the path directly with FileStream, not through the IFile instance, so a mocked
        // file system is not used here.
        ArgumentException.ThrowIfNullOrEmpty(filePath);

        using (FileStream fileStream = new(filePath, FileMode.Open, fileAccess, shareMode))
        {
            using (MemoryStream memoryStream = new())
            {
                fileStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// FileMode.Create truncates an existing file or creates a new one; by default others may still
    /// read and write it meanwhile.
    /// </summary>
    public static void SharedWriteAllBytes(this IFile self, string filePath, byte[] bytes, FileAccess fileAccess = FileAccess.ReadWrite, FileShare shareMode = FileShare.ReadWrite)
    {
        ArgumentException.ThrowIfNullOrEmpty(filePath);
        ArgumentNullException.ThrowIfNull(bytes);

        using (FileStream fileStream = new(filePath, FileMode.Create, fileAccess, shareMode))
        {
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Close();
        }
    }
}
