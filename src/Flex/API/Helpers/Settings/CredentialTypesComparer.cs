/*
 * Equality comparer for credential types. Two items are equal when their UniqueId matches and
 * their Descriptions match ordinally, case-sensitively. Two nulls are equal; a null and a non-null
 * are not.
 */
using System.Collections.Generic;
using Flex.API.DataObjects;

namespace Flex.API.Helpers.Settings
{
    internal class CredentialTypesComparer : IEqualityComparer<CredentialType>
    {
        public bool Equals(CredentialType x, CredentialType y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x != null && y != null)
                return x.UniqueId.Equals(y.UniqueId) && string.Equals(x.Description, y.Description);

            return false;
        }

        /// <summary>
        /// XORs the id hash with the description hash, where a null description counts as 0. Equal
        /// items therefore hash alike. The obj argument must not be null.
        /// </summary>
        public int GetHashCode(CredentialType obj)
        {
            int hashId = obj.UniqueId.GetHashCode();
            int hashDescription = obj.Description == null ? 0 : obj.Description.GetHashCode();
            return hashId ^ hashDescription;
        }
    }
}
