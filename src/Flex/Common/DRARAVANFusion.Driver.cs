namespace Flex.Common
{
    /// <summary>
    /// The major versions of DRARAVAN Fusion.
    /// </summary>
    public enum DRARAVANVersion
    {
        Unknown = 0,
        Version6 = 6,
    }

    public partial class DRARAVANFusion
    {
        /// <summary>
        /// The major version of the setup's DisplayVersion; Unknown where no setup is registered
        /// (always off Windows).
        /// </summary>
        public static DRARAVANVersion InstalledVersion =>
            Version.TryParse(SetupRegValue("DisplayVersion") as string, out var version) ? (DRARAVANVersion)version.Major : DRARAVANVersion.Unknown;

        /// <summary>
        /// Whether the DRARAVAN driver (DRARAVANDrvr32) runs on this machine.
        /// </summary>
        public static bool IsDriverRunning()
        {
            var processes = Process.GetProcessesByName("DRARAVANDrvr32");
            foreach (var process in processes)
                process.Dispose();
            return processes.Length > 0;
        }
    }
}
