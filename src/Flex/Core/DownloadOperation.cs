namespace Flex.Core
{
    /// <summary>
    /// What an ExternalSystemDownloads row asks of the outside system (Operation); a removed card
    /// is queued as 2 by the DeletedCredentialsHandler.
    /// </summary>
    public enum DownloadOperation
    {
        Update = 1
    }
}
