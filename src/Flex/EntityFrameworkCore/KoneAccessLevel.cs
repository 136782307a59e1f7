using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneAccessLevel record.
    /// </summary>
    public class KoneAccessLevel
    {
        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual int UniqueKey { get; set; }

        /// <summary>
        /// Database column ID in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column DefaultTZ in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual int DefaultTZ { get; set; }

        /// <summary>
        /// Database column ValidFrom in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Database column ValidTo in table cpodbo.Flex_KoneAccessLevels
        /// </summary>
        public virtual DateTime? ValidTo { get; set; }

        /// <summary>
        /// Equality needs both UniqueKey and ID to match. Description, DefaultTZ and the validity
        /// dates are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneAccessLevel p = obj as KoneAccessLevel;
            if (p == null)
            {
                return false;
            }

            // Compare keys
            if (UniqueKey.Equals(p.UniqueKey) == false)
            {
                return false;
            }
            if (ID.Equals(p.ID) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The hash mixes the same two columns as Equals. For example, UniqueKey=4 and ID=1 give
        /// 13*7+4=95, then 95*7+1=666.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + UniqueKey.GetHashCode();
            hash = hash * 7 + ID.GetHashCode();
            return hash;
        }
    }
}
