using System;
using SemanticVersioning;
using Version = SemanticVersioning.Version;

namespace Flexible.Nuget
{
    /// <summary>
    ///     Data type representing a NuGet package's id and/or version.
    /// </summary>
    public class PackageIdentity
    {
        /// <summary>
        /// The id is required and never null; the version may be null.
        /// </summary>
        private readonly string _id;

        private readonly Version _version;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PackageIdentity" /> class, using a <see cref="SemanticVersioning.Version" /> for
        ///     the version.
        /// </summary>
        /// <param name="id">Package ID.</param>
        /// <param name="version">Version.</param>
        public PackageIdentity(string id, Version version)
        {
            // A null id is rejected here so Id and ToString can rely on it.
            _id = id ?? throw new ArgumentNullException("id");
            _version = version;
        }

        /// <summary>
        ///     Gets the package's unique identifier.
        /// </summary>
        /// <value>
        ///     The package's unique identifier.
        /// </value>
        public string Id => _id;

        /// <summary>
        ///     Gets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        public Version Version => _version;
        /// <summary>
        ///     Gets a value indicating whether this instance has a version specified.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has version; otherwise, <c>false</c>.
        /// </value>
        public bool HasVersion => _version != null;

        /// <summary>
        /// Produces "Id.Version", for example "Flexible.Deployment.1.2.3", which matches the .nupkg
        /// file naming.
        /// </summary>
        private const string ToStringFormat = "{0}.{1}";

        /// <summary>
        ///     Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // With no version, the output is the bare id and has no trailing dot.
            if (!HasVersion)
                return Id;

            return string.Format(ToStringFormat, Id, Version);
        }
    }
}
