using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : Entry table class.
 * 
 *  Entry table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Entry table class
    /// </summary>
    public class DRARAVANEntry 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANEntry() {
        }

        /// <summary>
        /// EntryNumber property: 
        /// </summary>
        public virtual int EntryNumber { get; set; }

        /// <summary>
        /// DRARAVANFieldName property: 
        /// </summary>
        public virtual string DRARAVANFieldName { get; set; }

        /// <summary>
        /// DraravanFieldData property: 
        /// </summary>
        public virtual string DraravanFieldData { get; set; }

        /// <summary>
        /// override Object Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Equality rests only on the composite key of EntryNumber and DRARAVANFieldName;
            // DraravanFieldData is ignored. Two entries with the same key but different data compare
            // equal, so a set keeps only one of them.
            DRARAVANEntry t = obj as DRARAVANEntry;
            if (t == null)
                return false;
            if (!Object.Equals(this.EntryNumber, t.EntryNumber))
                return false;
            if (!Object.Equals(this.DRARAVANFieldName, t.DRARAVANFieldName))
                return false;
            return true;
        }

        /// <summary>
        /// Get the hash code for this class
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash mixes the same two key fields that Equals compares, which keeps equal
            // entries on equal hashes. A null DRARAVANFieldName throws here, so the key must be set
            // before the entry goes into a hashed collection. For example, with EntryNumber 2 and
            // a name hash of h, the result is (13*7+2)*7+h, which is 651+h.
            int hash = 13;
            hash = (hash * 7) + EntryNumber.GetHashCode();
            hash = (hash * 7) + DRARAVANFieldName.GetHashCode();
            return hash;
        }
    }
}
