using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneElevator record.
    /// </summary>
    public class KoneElevator
    {
        /// <summary>
        /// Database column GroupId in table cpodbo.Flex_KoneElevators
        /// </summary>
        public virtual int GroupId { get; set; }

        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneElevators
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneElevators
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// An elevator is identified by GroupId and Id, and Description is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneElevator p = obj as KoneElevator;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.GroupId.Equals(p.GroupId) == false)
            {
                return false;
            }
            if (this.Id.Equals(p.Id) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, GroupId=2 and Id=5 give 13*7+2=93, then 93*7+5=656.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.GroupId.GetHashCode();
            hash = hash * 7 + this.Id.GetHashCode();
            return hash;
        }
    }
}
