using System;
using System.Linq;

#nullable disable

namespace Flex.Common.EnvironmentInfo
{
    /// <summary>
    /// A model representing the operating system for distromation purposes.
    /// </summary>
    public class OsVersionModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The OS name to use for shorter contexts.</param>
        /// <param name="version">The version, which might be a build number, kind number, or other usable value</param>
        /// <param name="fullName">The full name to use for the OS, which is completely optional.  By default it will construct the value from the name and version separated by a space</param>
        public OsVersionModel(string name, string version, string fullName = null)
        {
            Name = Trim(name);
            Version = Trim(version);
            if (string.IsNullOrWhiteSpace(fullName))
            {
                fullName = Name + " " + Version;
            }

            FullName = Trim(fullName);
        }

        private static string Trim(string source)
        {
            return source.Trim().Trim('"', '\'');
        }

        /// <summary>
        /// The input name given in the constructor, which is used if it cannot locate a better name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The OS Name, which might be given by a longer and more descriptive title, like "CentOS Linux" instead of just "CentOS"
        /// </summary>
        public string FullName { get; }

        /// <summary>
        /// The OS version like build number, kernel number, etc.  Depends on the OS.
        /// </summary>
        public string Version { get; }
    }
}
