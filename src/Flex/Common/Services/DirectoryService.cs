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

    // Each folder is made when it is first asked for, as the stores write into them.
    public string CacheDirectory => Folder("Cache");

    public string PhotoDirectory => Folder("Photos");

    public string TemplatesDirectory => Folder("Templates");

    public string ReportsDirectory => Folder("Reports");

    private string Folder(string name) => FileSystem.Directory.CreateDirectory(FileSystem.Path.Combine(BasePath, name)).FullName;
}
