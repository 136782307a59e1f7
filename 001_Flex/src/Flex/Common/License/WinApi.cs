using System.Runtime.InteropServices;

namespace Flex.Common.License.Utility
{
    /// <summary>
    /// Windows calls of the licence store.
    /// </summary>
    public static class WinApi
    {
        private const int TokenQuery = 0x0008;
        private const int TokenVirtualizationEnabled = 24;

        /// <summary>
        /// True when UAC file virtualization is on for this process (Windows only; elsewhere
        /// there is none).
        /// </summary>
        public static bool IsVirtualized()
        {
            if (!OperatingSystem.IsWindows())
                return false;

            if (!OpenProcessToken(System.Diagnostics.Process.GetCurrentProcess().Handle, TokenQuery, out var token))
                return false;

            try
            {
                return GetTokenInformation(token, TokenVirtualizationEnabled, out int enabled, sizeof(int), out _) && enabled != 0;
            }
            finally
            {
                CloseHandle(token);
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out int tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
