using System.IO.Abstractions;
using Flex.Common.EnvironmentInfo;
using Flex.Common.Services.Abstractions;

namespace Flex.Common.Services;

/// <summary>
/// The server's folders: under the shared documents folder on Windows, under the working
/// directory elsewhere (as the hosts place "config" and "logs").
/// </summary>
public class DirectoryService : IDirectoryService
{
    public DirectoryService(IFileSystem fileSystem)
    {
        FileSystem = fileSystem;

        BasePath = new OsInfo().IsDocker || OsInfo.IsNotWindows
            ? fileSystem.Directory.GetCurrentDirectory()
            : fileSystem.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc", "Flex");
    }

    public IFileSystem FileSystem { get; }

    public string BasePath { get; }

    public string CacheDirectory => FileSystem.Path.Combine(BasePath, "Cache");

    public string PhotoDirectory => FileSystem.Path.Combine(BasePath, "Photos");

    public string TemplatesDirectory => FileSystem.Path.Combine(BasePath, "Templates");

    public string ReportsDirectory => FileSystem.Path.Combine(BasePath, "Reports");
}
