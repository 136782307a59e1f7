/*
 * Keeps the license in the local file system. License.dat is written to the installation
 * directory, and an identifier is kept in UnstData.sys in that directory's parent. A directory
 * named from the identifier is also created under common application data. Validate loads the
 * local copy and downloads a fresh one when needed, merges the two, checks the result and saves
 * it. GenerateUniqueID reuses a stored identifier, so one that InstallLicenseStore has written
 * stays stable.
 */
using System;
using System.IO;
using Flex.Common.License.Utility;

namespace Flex.Common.License
{
    public class FileLicenseProvider<TLicense> : LicenseProvider<TLicense> where TLicense : License, new()
    {
        public FileLicenseProvider()
        {
            // With IsReadonly left true, SaveLicense returns at once and writes nothing.
            LoadLocalOnly = true;
            IsReadonly = true;
            UserAgent = "Flex API 2.0";
        }

        protected sealed override string GenerateUniqueID()
        {
            var parentDirectory = StringExtension.GetParent(License.InstallationDirectory);
            if (StringExtension.IsEmpty(parentDirectory))
            {
                // An installation directory without a parent yields an empty identifier, and the
                // install and remove methods then do nothing.
                return string.Empty;
            }

            string systemId = UnstSystemId(parentDirectory);
            if (!StringExtension.IsEmpty(systemId))
            {
                return systemId;
            }

            // A fresh GUID is used only when UnstData.sys is missing or unreadable, so it changes
            // on each call until it has been stored.
            return Guid.NewGuid().ToString();
        }

        public sealed override void InstallLicenseStore()
        {
            try
            {
                var parentDirectory = StringExtension.GetParent(License.InstallationDirectory);

                if (StringExtension.IsEmpty(parentDirectory))
                {
                    return;
                }

                // Creates the installation directory before any store files are written; all
                // failures in this method are swallowed.
                License.InstallationDirectory.CreateDirectory();

                var commonAppPath = StringExtension.CommonAppData();
                // UniqueID must be a GUID string; if it is not, ToGuid throws inside the helper,
                // which returns false, and the data file is still written.
                CreateFlippedDirectory(UniqueID,commonAppPath);
                CreateUnstDataFile(UniqueID,parentDirectory);
            }
            catch (Exception)
            {
            }
        }

        public sealed override void RemoveLicenseStore()
        {
            try
            {
                var parentDirectory = StringExtension.GetParent(License.InstallationDirectory);

                if (StringExtension.IsEmpty(parentDirectory))
                {
                    return;
                }

                License.InstallationDirectory.CreateDirectory();

                var commonAppPath = StringExtension.CommonAppData();
                RemoveFlippedDirectory(UniqueID, commonAppPath);
                // Directory.Delete without recursion throws on a non-empty directory; the helper
                // catches that and leaves the directory in place.
                RemoveUnstDataFile(parentDirectory);
            }
            catch (Exception)
            {
            }
        }

        public sealed override bool CanConnectToStore()
        {
            if (!WinApi.IsVirtualized())
            {
                // When virtualization is off, this reports whether the installation directory
                // exists or could be created.
                return License.InstallationDirectory.CreateDirectory();
            }

            ErrorMessages.Add("UAC Virtualization is enabled. Please disable.");
            return false;
        }

        protected void SaveLicense(TLicense license)
        {
            if (IsReadonly)
                return;

            try
            {
                var file = new FileSpecification.OOFile
                               {
                                   Signature = license.Signature(),
                                   Version = 1,
                                   IsCompressed = true
                               };

                // A stored save time later than the current UTC clock blocks the save. For
                // example, Stored at 10:00 UTC with the clock reading 09:00 UTC adds an error and
                // writes nothing. A zero Stored value means the license has never been saved and
                // skips this check.
                if ((license.Config.Stored.Ticks != 0) && (license.Config.Stored > DateTime.UtcNow))
                {
                    ErrorMessages.Add("Computer date and time has been tampered with.");
                    return;
                }

                license.Demo.LastCheck = DateTime.Today;
                license.Config.Stored = DateTime.UtcNow;

                // The license is serialized into the container's data before it is saved as
                // License.dat.
                license.SaveToStream(file.Data);

                var filename = Path.Combine(License.InstallationDirectory, "License.dat");
                file.Save(filename);

            }
            catch (Exception)
            {
            }
        }

        protected sealed override void SaveLicense()
        {
            SaveLicense(License);
        }

        public sealed override void Validate()
        {
            // Reset comes first so that state from an earlier run is cleared before this
            // validation.
            Reset();

            if (!CanConnectToStore())
            {
                return;
            }

            var localLicense = RetrieveLocalLicense(false);
            // A local copy is re-downloaded only when the Hours value from its LastModified is at
            // least 12, with its OnlineUpdate flag passed along. With no local copy, a plain
            // download is attempted.
            var downloadedLicense = (localLicense != null) ?
                                    ((localLicense.LastModified.BetweenNowAndThen().Hours >= 12) ? DownloadLicense(localLicense.Config.OnlineUpdate) : null) :
                                    DownloadLicense();

            if ((downloadedLicense == null) && (localLicense == null))
            {
                Valid = false;
                return;
            }

            if (downloadedLicense == null)
            {
                Valid = IsValid(localLicense);
                if (Valid)
                    License = localLicense;

            }
            else if (localLicense == null)
            {
                Valid = IsValid(downloadedLicense);
                if (Valid)
                    License = downloadedLicense;
            }
            else
            {

                // Keeps the local save time on the downloaded copy, so the clock check in
                // SaveLicense still uses the last local save. The maintenance expiry and version
                // move from the downloaded copy to the local one.
                downloadedLicense.Config.Stored = localLicense.Config.Stored;
                localLicense.SoftwareMaintenance.Expires = downloadedLicense.SoftwareMaintenance.Expires;
                localLicense.SoftwareMaintenance.Version = downloadedLicense.SoftwareMaintenance.Version;

                // The local OnlineUpdate flag decides which merged copy is checked and kept.
                var lic = (localLicense.Config.OnlineUpdate) ? downloadedLicense : localLicense;

                Valid = IsValid(lic);

                if (Valid)
                    License = lic;
            }

            if (Valid)
            {
                // Only a valid license is saved, which also stamps its check and save times.
                SaveLicense(License);
            }

        }

        string UnstSystemId(string path)
        {
            var file = path.Combine("UnstData.sys");
            if (!file.FileExists())
                return string.Empty;

            try
            {
                var data = new FileSpecification.OOFile(file);
                // Reads the whole data section back as the identifier. Any read failure yields an
                // empty string, and GenerateUniqueID then falls back to a new GUID.
                return data.ReadString((int)data.DataLength);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        bool CreateUnstDataFile(string softKey,string path)
        {
            try
            {
                var file = path.Combine("UnstData.sys");
                // An existing file is kept as is, so the first identifier written remains the
                // stored one.
                if (file.FileExists())
                    return true;

                var data = new FileSpecification.OOFile
                               {
                                   Signature = License.Signature(),
                                   Version = 1,
                                   IsCompressed = true
                               };

                data.WriteString(softKey, false);
                data.Save(file);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        bool RemoveUnstDataFile(string path)
        {
            try
            {
                var file = path.Combine("UnstData.sys");
                if (file.FileExists())
                    File.Delete(file);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        bool CreateFlippedDirectory(string softKey, string commonPath)
        {
            try
            {
                var flippedSoftKey = softKey.ToGuid().Flip();
                var path = commonPath.Combine(flippedSoftKey);

                // The "a" argument makes the helper set fixed creation and write times on a newly
                // made directory.
                return (path.DirectoryExists()) || path.CreateDirectory("a");
            }
            catch (Exception)
            {
                return false;
            }
        }

        bool RemoveFlippedDirectory(string softKey,string commonPath)
        {
            try
            {
                var flippedSoftKey = softKey.ToGuid().Flip();
                var path = commonPath.Combine(flippedSoftKey);

                if (path.DirectoryExists())
                    Directory.Delete(path);
                

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
