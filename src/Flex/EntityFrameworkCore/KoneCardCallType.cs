using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneCardCallType record.
    /// </summary>
    public class KoneCardCallType
    {
    /// <summary>
    /// Database column KeyCardId in table cpodbo.Flex_KoneCardCallTypes
    /// </summary>
    public virtual int KeyCardId { get; set; }

    /// <summary>
    /// Database column CallType in table cpodbo.Flex_KoneCardCallTypes
    /// </summary>
    public virtual int CallType { get; set; }


        /// <summary>
        /// The card and call type together form the identity. The same call type on another card is
        /// a different record.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneCardCallType p = obj as KoneCardCallType;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.KeyCardId.Equals(p.KeyCardId) == false)
            {
                return false;
            }
            if (this.CallType.Equals(p.CallType) == false)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// For example, KeyCardId=10 and CallType=2 give 13*7+10=101, then 101*7+2=709.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.KeyCardId.GetHashCode();
            hash = hash * 7 + this.CallType.GetHashCode();
            return hash;
        }
    }
}
