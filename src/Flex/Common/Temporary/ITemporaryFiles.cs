namespace Flex.Common.Temporary;

/// <summary>
/// Temporary files of a request, removed when disposed unless kept.
/// </summary>
public interface ITemporaryFiles : IDisposable
{
    string BasePath { get; }
    bool KeepFiles { get; set; }
    string GetTempFileName();
    string GetTempFileName(string fileExtension);
    string GetTempFileName(string fileExtension, bool keepFile);
    string GetTempFileName(string fileExtension, bool keepFile, bool create);
    void AddFile(string fileName, bool keepFile);
}
