using System.IO.Abstractions;

namespace Flex.Common.Services.Abstractions
{
    public interface ILicenseService
    {
        TLicense GetLicense<TLicense>() where TLicense : License.License, new();

        byte[] RawBytes();

        void Clear();
    }

    /// <summary>
    /// The folders the server keeps its files in, on the file system it reads them through.
    /// </summary>
    public interface IDirectoryService
    {
        IFileSystem FileSystem { get; }

        string CacheDirectory { get; }

        string PhotoDirectory { get; }

        string TemplatesDirectory { get; }

        string ReportsDirectory { get; }
    }

    public interface IDatabaseSize
    {
        public enum Size
        {
            Small,
            Medium,
            Large,
            ExtraLarge
        }

        Size RetrieveSize();
    }
}
