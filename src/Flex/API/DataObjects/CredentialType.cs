using System;

namespace Flex.API.DataObjects
{
    public class CredentialType
    {
        public virtual DateTime? Created { get; set; }
        public virtual string Description { get; set; }
        public virtual int SystemType { get; set; }
        /// <summary>
        /// A short, so identifiers cannot go above 32767.
        /// </summary>
        public virtual short UniqueId { get; set; }
        public virtual DateTime? Updated { get; set; }
        public virtual bool CanAssign { get; set; }

        /// <summary>
        /// The card type of a disabled card, which alone keeps a disabled reason.
        /// </summary>
        public const int Disabled = 3;
    }
}
