using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : DSRAccessModeDoor table class.
 * 
 *  DSRAccessModeDoor table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// DSRAccessModeDoor table class
    /// </summary>
    public class DSRAccessModeDoor
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DSRAccessModeDoor()
        {
        }

        /// <summary>
        /// AccessModeID property: Composite Primary Key
        /// </summary>
        public virtual int AccessModeID { get; set; }

        /// <summary>
        /// AccessPointID property: Composite Primary Key
        /// </summary>
        public virtual int AccessPointID { get; set; }

        /// <summary>
        /// CreateDate property: 
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// LastChange property: 
        /// </summary>
        public virtual DateTime LastChange { get; set; }

        /// <summary>
        /// UniqueKey property: 
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// override Object Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Equality is decided by the AccessModeID and AccessPointID pair alone. CreateDate,
            // LastChange and UniqueKey do not count, so two rows with the same pair but different
            // Guids compare equal.
            DSRAccessModeDoor t = obj as DSRAccessModeDoor;
            if (t == null)
                return false;
            if (!Object.Equals(this.AccessModeID, t.AccessModeID))
                return false;
            if (!Object.Equals(this.AccessPointID, t.AccessPointID))
                return false;
            return true;
        }

        /// <summary>
        /// Get the hash code for this class
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash uses the same two int keys as Equals and cannot throw on null. For example,
            // mode 4 with access point 9 gives (13*7+4)*7+9, which is 674.
            int hash = 13;
            hash = (hash * 7) + AccessModeID.GetHashCode();
            hash = (hash * 7) + AccessPointID.GetHashCode();
            return hash;
        }
    }
}
