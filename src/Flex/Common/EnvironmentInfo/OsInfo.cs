using System;
using System.IO;

namespace Flex.Common.EnvironmentInfo
{
    public interface IOsInfo
    {
        bool IsDocker { get; }
    }

    /// <summary>
    /// Tells the hosts which operating system and container they run on, so they pick their
    /// settings and log folders.
    /// </summary>
    public class OsInfo : IOsInfo
    {
        public static bool IsWindows => OperatingSystem.IsWindows();

        public static bool IsNotWindows => !IsWindows;

        /// <summary>
        /// True inside a container: the runtime's container variable is set or /.dockerenv exists.
        /// </summary>
        public bool IsDocker =>
            string.Equals(Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER"), "true", StringComparison.OrdinalIgnoreCase)
            || File.Exists("/.dockerenv");
    }
}
