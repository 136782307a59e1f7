/*
 * Equality comparer for disabled reasons. Two items are equal when their UniqueKey matches and
 * their Descriptions match ordinally. Two nulls are equal; a null and a non-null are not.
 */
using System.Collections.Generic;
using Flex.API.DataObjects;

namespace Flex.API.Helpers.Settings
{
    internal class DisableReasonComparer : IEqualityComparer<DisabledReason>
    {
        public bool Equals(DisabledReason x, DisabledReason y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x != null && y != null)
                return x.UniqueKey.Equals(y.UniqueKey) && string.Equals(x.Description, y.Description);

            return false;
        }

        /// <summary>
        /// XORs the key hash with the description hash, where a null description counts as 0. Equal
        /// items hash alike. The obj argument must not be null.
        /// </summary>
        public int GetHashCode(DisabledReason obj)
        {
            int hashKey = obj.UniqueKey.GetHashCode();
            int hashDescription = obj.Description == null ? 0 : obj.Description.GetHashCode();
            return hashKey ^ hashDescription;
        }
    }
}
