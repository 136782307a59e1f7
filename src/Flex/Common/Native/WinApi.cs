/*
 * Declares advapi32 bindings for opening a process token and reading one integer of token
 * information, along with the enum values Win32 expects. The class is marked Windows-only, so
 * callers have to guard the platform.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Flex.Common.Native
{
    /// <summary>
    /// The Win32 token calls that UacHelper makes.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class WinApi
    {
        [Flags]
        public enum TOKEN_ACCESS : uint
        {
            TOKEN_QUERY = 0x0008,
            STANDARD_RIGHTS_READ = 0x00020000,
            /// <summary>
            /// 0x00020000 | 0x0008 gives 0x00020008.
            /// </summary>
            TOKEN_READ = STANDARD_RIGHTS_READ | TOKEN_QUERY
        }

        public enum TOKEN_INFORMATION_CLASS
        {
            TokenElevationType = 18,
            TokenVirtualizationEnabled = 24
        }

        public enum TOKEN_ELEVATION_TYPE
        {
            TokenElevationTypeDefault = 1,
            TokenElevationTypeFull = 2,
            TokenElevationTypeLimited = 3
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        /// <summary>
        /// The result is read into a single ref int, so this binding fits only information classes
        /// that return one 32-bit value, with a length of 4. SetLastError lets
        /// Marshal.GetLastWin32Error read the failure code.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "GetTokenInformation", SetLastError = true)]
        public static extern bool GetTokenInformationNative(IntPtr tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, ref int tokenInformation, int tokenInformationLength, out int returnLength);
    }
}
