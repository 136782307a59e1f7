/*
 * Reads one value from a fixed uninstall entry in the 32-bit registry view of the local machine
 * hive, and returns the caller's default when that entry is missing. The typed overloads forward
 * to the object version and cast its result.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Flex.Common
{
    public partial class DRARAVANFusion
    {
        const string SetupSubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{36000194-0FD1-4204-ABA4-B6A24BDB2843}_is1";

        public static object SetupRegValue(string key, object defaultValue = null)
        {
            // Off Windows the default is ignored and null is returned, so the string overload
            // yields null there.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return null;
            }
            var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var uninstallKey = localKey.OpenSubKey(SetupSubKey);

            if (uninstallKey == null)
            {
                return defaultValue;
            }
            return uninstallKey.GetValue(key, defaultValue);
        }

        public static string SetupRegValue(string key, string defaultValue) => (string)SetupRegValue(key, (object)defaultValue);
        public static bool SetupRegValue(string key, bool defaultValue) => (bool)SetupRegValue(key, (object)defaultValue);
        public static int SetupRegValue(string key, int defaultValue) => (int)SetupRegValue(key, (object)defaultValue);
    }
}
