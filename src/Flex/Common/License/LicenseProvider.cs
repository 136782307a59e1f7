using System;
using System.IO;
using System.Threading.Tasks;

namespace Flex.Common.License
{
    public interface ILicenseProvider<TLicense> where TLicense : License, new()
    {
        TLicense License { get; }

        bool Valid { get; }

        List<string> ErrorMessages { get; }

        void Validate();

        Task ValidateAsync();
    }

    /// <summary>
    /// Loads and checks a licence of one kind: reads the local licence file of the licence's
    /// installation folder and applies the licence's own rules (demo expiry, clock tampering).
    /// Subclasses keep their own store. Without a local-only setting a licence would be
    /// downloaded; no download source is configured, so none is ever found.
    /// </summary>
    public class LicenseProvider<TLicense> : ALicenseProvider, ILicenseProvider<TLicense> where TLicense : License, new()
    {
        public LicenseProvider()
        {
            ErrorMessages = new List<string>();
            License = new TLicense();
        }

        public TLicense License { get; protected set; }

        protected virtual void SaveLicense()
        {
        }

        protected override string GenerateUniqueID() => Guid.NewGuid().ToString();

        public override void InstallLicenseStore()
        {
            Directory.CreateDirectory(License.InstallationDirectory);
        }

        public override void RemoveLicenseStore()
        {
        }

        public override bool CanConnectToStore() => Directory.Exists(License.InstallationDirectory);

        public override void Validate()
        {
            Reset();

            var license = RetrieveLocalLicense(true);
            Valid = license != null && IsValid(license);

            if (Valid)
                License = license;
        }

        public override Task ValidateAsync() => Task.Run(Validate);

        public override Task InstallAsync(string version) => Task.Run(() => Installed(version));

        public override void Installed(string version)
        {
            InstallLicenseStore();
        }

        public override void Reset()
        {
            ErrorMessages.Clear();
            Valid = false;
        }

        /// <summary>
        /// Reads License.dat from the licence's installation folder; null when it is missing, of
        /// another signature or unreadable (the reason is added to the messages when asked).
        /// </summary>
        protected virtual TLicense RetrieveLocalLicense(bool reportErrors)
        {
            var filename = Path.Combine(License.InstallationDirectory, "License.dat");
            if (!File.Exists(filename))
            {
                if (reportErrors) ErrorMessages.Add("No license was found.");
                return null;
            }

            try
            {
                var file = new FileSpecification.OOFile(filename);
                var license = new TLicense();
                if (file.Signature != license.Signature())
                {
                    if (reportErrors) ErrorMessages.Add("The license file is not a " + license.ProductName + " license.");
                    return null;
                }

                license.LoadFromStream(file.Data);
                license.LastModified = File.GetLastWriteTimeUtc(filename);
                return license;
            }
            catch (Exception exception)
            {
                if (reportErrors) ErrorMessages.Add("The license could not be read: " + exception.Message);
                return null;
            }
        }

        protected TLicense DownloadLicense() => DownloadLicense(true);

        /// <summary>
        /// There is no licence server to ask: a download never yields a licence.
        /// </summary>
        protected virtual TLicense DownloadLicense(bool onlineUpdate)
        {
            if (!LoadLocalOnly && onlineUpdate)
                ErrorMessages.Add("The license server could not be reached.");
            return null;
        }

        /// <summary>
        /// A licence stored in the future means the clock was set back; a demo licence is valid
        /// until its expiry date.
        /// </summary>
        protected virtual bool IsValid(TLicense license)
        {
            if (license.Config.Stored.Ticks != 0 && license.Config.Stored > DateTime.UtcNow)
            {
                ErrorMessages.Add("Computer date and time has been tampered with.");
                return false;
            }

            if (license.Holder.Kind == LicenseKind.Demo && DateTime.Today > license.Demo.Expires)
            {
                ErrorMessages.Add("The demo license has expired.");
                return false;
            }

            return true;
        }
    }

    public enum LicenseKind
    {
        Demo = 0,
        Permanent = 1,

        // The host page's name for a permanent licence.
        Normal = Permanent
    }

    /// <summary>
    /// An integration the licence allows, with the versions of the Flex interfaces it covers.
    /// </summary>
    public class Integration
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SystemId { get; set; }
        public string FlexV1 { get; set; }
        public string FlexV2 { get; set; }
    }

    /// <summary>
    /// The file signature of a licence class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SignatureAttribute : Attribute
    {
        public SignatureAttribute(string signature) => Signature = signature;

        public string Signature { get; }
    }

    internal static class AttributeExtension
    {
        internal static T GetAttribute<T>(this object self) where T : Attribute =>
            (T)Attribute.GetCustomAttribute(self.GetType(), typeof(T));
    }
}
