/*
 * Checks a user name and password with Windows by calling LogonUser with a network logon and the
 * WinNT50 provider. A successful call returns a token, which is disposed at once, so only whether
 * the logon succeeded matters. The token is wrapped in SafeTokenHandle, whose release closes it
 * through CloseHandle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Flex.Common.Native
{
    public static class Win32Authentication
    {
        private enum LogonType : uint
        {
            Network = 3 // LOGON32_LOGON_NETWORK
        }
        private enum LogonProvider : uint
        {
            WinNT50 = 3 // LOGON32_PROVIDER_WINNT50
        }

        /// <summary>
        /// Handle values 0 and -1 count as invalid. base(true) makes the wrapper own the handle, so
        /// it closes the handle when released.
        /// </summary>
        private sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            private SafeTokenHandle() : base(true) { }
            protected override bool ReleaseHandle()
            {
                return CloseHandle(handle);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        private static extern bool LogonUser(string userName, string domain, string password,
                                            LogonType logonType, LogonProvider logonProvider, out SafeTokenHandle token);

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public static bool AuthenticateUser(string userName, string password, bool throwException = true)
        {
            // DOMAIN\User
            string domainName = null;
            string[] credParts = userName.Split(new char[] { '\\' });
            if (credParts.Length == 2)
            {
                domainName = credParts[0];
                userName = credParts[1];
            }

            SafeTokenHandle safeTokenHandle;
            if (LogonUser(userName, domainName, password, Win32Authentication.LogonType.Network,
                Win32Authentication.LogonProvider.WinNT50, out safeTokenHandle))
            {
                safeTokenHandle.Dispose();
                return true;
            }

            // On failure the method either throws a Win32Exception, which takes the last error set
            // by LogonUser, or returns false.
            if (throwException)
                throw new Win32Exception();
            var lastError = Marshal.GetLastWin32Error();
            return false;
        }
    }
}
