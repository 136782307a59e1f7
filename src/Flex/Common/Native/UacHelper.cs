/*
 * Reports four facts about the current Windows process: whether UAC is on, whether the user is in
 * the Administrators role, whether the process runs elevated, and whether virtualization is
 * enabled for its token. Each property works out its answer on first read and keeps it in a static
 * nullable field for the life of the process. IsProcessElevated reads IsUacEnabled and can fall
 * back to IsAdministrator. Token queries go through WinApi and throw with the Win32 error code
 * when they fail.
 */
#pragma warning disable 0618

using Flex.Common.Native;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace Flex.Common.Native
{
    [SupportedOSPlatform("windows")]
    public static class UacHelper
    {
        private const string UacRegistryKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System";
        private const string UacRegistryValue = "EnableLUA";

        /// <summary>
        /// A null value means the answer has not been worked out yet. Each getter fills its field
        /// once and then returns the stored value.
        /// </summary>
        private static bool? _isUacEnabled;
        private static bool? _isAdministrator;
        private static bool? _isProcessElevated;
        private static bool? _isVirtualized;

        public static bool IsUacEnabled
        {
            get
            {
                if (!_isUacEnabled.HasValue)
                {
                    RegistryKey uacKey = Registry.LocalMachine.OpenSubKey(UacRegistryKey, false);
                    if (uacKey == null)
                    {
                        // If the policy key is missing, UAC is treated as off.
                        _isUacEnabled = false;
                    }
                    else
                    {
                        var uacValue = uacKey.GetValue(UacRegistryValue);
                        // Only a boxed int equal to 1 counts as enabled. A value of 0, or a value
                        // of another type such as a string, gives false.
                        _isUacEnabled = uacValue != null && uacValue.Equals(1);
                    }
                }
                return _isUacEnabled.Value;
            }
        }

        public static bool IsAdministrator
        {
            get
            {
                if (!_isAdministrator.HasValue)
                {
                    var identity = WindowsIdentity.GetCurrent();
                    var principal = new WindowsPrincipal(identity);
                    _isAdministrator = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
                return _isAdministrator.Value;
            }
        }

        public static bool IsProcessElevated
        {
            get
            {
                if (!_isProcessElevated.HasValue)
                {
                    // The elevation type is only queried when UAC is on. Without UAC, membership
                    // in the Administrators role stands in for elevation.
                    if (IsUacEnabled)
                    {
                        IntPtr tokenHandle;
                        if (!WinApi.OpenProcessToken(Process.GetCurrentProcess().Handle,
                            (uint)WinApi.TOKEN_ACCESS.TOKEN_READ, out tokenHandle))
                            throw new ApplicationException("Could not get process token.  Win32 Error Code: " + Marshal.GetLastWin32Error());

                        // The query writes a single int. Its size, 4 bytes, is passed as the
                        // buffer length, and the out argument receives the size the call actually
                        // wrote.
                        int elevationResultSize = Marshal.SizeOf(typeof(int));
                        var elevationType = 0;

                        if (!WinApi.GetTokenInformationNative(tokenHandle, WinApi.TOKEN_INFORMATION_CLASS.TokenElevationType, ref elevationType,
                            elevationResultSize, out elevationResultSize))
                            throw new Exception("Win32 error " + Marshal.GetLastWin32Error());

                        // Full maps to elevated and Limited to not elevated. Any other elevation
                        // type falls back to IsAdministrator.
                        switch ((WinApi.TOKEN_ELEVATION_TYPE)elevationType)
                        {
                            case WinApi.TOKEN_ELEVATION_TYPE.TokenElevationTypeFull:
                                _isProcessElevated = true;
                                break;
                            case WinApi.TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited:
                                _isProcessElevated = false;
                                break;
                            default:
                                _isProcessElevated = IsAdministrator;
                                break;
                        }
                    }
                    else
                        _isProcessElevated = IsAdministrator;
                }
                return _isProcessElevated.Value;
            }
        }

        /// <summary>
        /// Reads TokenVirtualizationEnabled into an int and treats any nonzero result as true.
        /// </summary>
        private static bool IsVirtualizedByToken(IntPtr token)
        {
            int isVirtualizedResultSize = Marshal.SizeOf(typeof(int));
            var isVirtualized = 0;

            if (!WinApi.GetTokenInformationNative(token, WinApi.TOKEN_INFORMATION_CLASS.TokenVirtualizationEnabled, ref isVirtualized,
                isVirtualizedResultSize, out isVirtualizedResultSize))
                throw new Exception("Win32 error " + Marshal.GetLastWin32Error());

            return (0 != isVirtualized);
        }

        public static bool IsVirtualized
        {
            get
            {
                if (!_isVirtualized.HasValue)
                {
                    // Uses the token of the current Windows identity.
                    _isVirtualized = UacHelper.IsVirtualizedByToken(WindowsIdentity.GetCurrent().Token);
                }
                return _isVirtualized.Value;
            }
        }

    }
}
