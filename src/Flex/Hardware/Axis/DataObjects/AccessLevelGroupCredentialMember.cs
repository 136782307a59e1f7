using System;

namespace Flex.Hardware.Axis.DataObjects
{
    /// <summary>
    /// One credential held by a person in an access group; a person with several credentials
    /// appears once per credential.
    /// </summary>
    public class AccessLevelGroupCredentialMember
    {
        /// <summary>
        /// Gets Key Status.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Gets Key CardType.
        /// </summary>
        public int CardType { get; set; }

        /// <summary>
        /// Gets Personnel Department.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Gets Personnel FirstName.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets Personnel LastName.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Gets Key LegacyCardNumber.
        /// </summary>
        public string LegacyCardNumber { get; set; }

        /// <summary>
        /// Gets Personnel Location.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets Personnel PersonnelType.
        /// </summary>
        public int CardholderType { get; set; }

        /// <summary>
        /// Identifies the person; the same value repeats across that person's credentials.
        /// </summary>
        public Guid PersonnelKey { get; set; }

        /// <summary>
        /// Identifies this credential.
        /// </summary>
        public Guid CredentialKey { get; set; }
    }
}
