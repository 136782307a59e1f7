/*
 * Defines the abstract base that license providers extend. Subclasses supply the store setup and
 * removal, the connection check, sync and async validation and install, reset, and ID generation.
 * The base holds the state they share: validity, error messages, credentials and two flags. The
 * unique ID is produced on first read and then cached.
 */
namespace Flex.Common.License
{
	public abstract class ALicenseProvider
	{

		private string _uniqueId;

		public string UniqueID  {
			get
			{
                // The generator runs only while the cached value is null or empty, so an empty
                // result is generated again on the next read.
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = GenerateUniqueID();
                }
                return _uniqueId;
			}
		}

		public string UserAgent  {
			get;
			protected set;
		}


		public abstract void InstallLicenseStore();

		public abstract void RemoveLicenseStore();

		public abstract bool CanConnectToStore();

		public abstract System.Threading.Tasks.Task ValidateAsync();

		public abstract System.Threading.Tasks.Task InstallAsync(string version);

		protected abstract string GenerateUniqueID();

		public abstract void Validate();

		public abstract void Installed(string version);

		public abstract void Reset();

        public List<string> ErrorMessages {
            get;
            protected set;
        }

        public bool Valid
        {
            get;
            protected set;
        }

        public string Username
        {
            get;
            set;
        }

        /// <summary>
        /// The getter is protected, so outside code can set the password but only subclasses can
        /// read it back.
        /// </summary>
        public string Password
        {
            protected get;
            set;
        }

        public bool IsReadonly
        {
            get;
            set;
        }

        public bool LoadLocalOnly
        {
            get;
            set;
        }
    }
}
