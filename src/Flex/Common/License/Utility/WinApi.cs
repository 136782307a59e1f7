using Flex.Common.Native;

namespace Flex.Common.License.Utility
{
    /// <summary>
    /// Windows calls of the licence store.
    /// </summary>
    public static class WinApi
    {
        /// <summary>
        /// True when UAC file virtualization is on for this process (Windows only; elsewhere
        /// there is none).
        /// </summary>
        public static bool IsVirtualized() => OperatingSystem.IsWindows() && UacHelper.IsVirtualized;
    }
}
