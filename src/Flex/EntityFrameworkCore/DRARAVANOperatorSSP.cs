using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : OperatorSSP table class.
 * 
 *  OperatorSSP table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// OperatorSSP table class
    /// </summary>
    public class DRARAVANOperatorSSP 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANOperatorSSP() 
        {
        }

        /// <summary>
        /// OperatorProfileName property: 
        /// </summary>
        public virtual string OperatorProfileName { get; set; }

        /// <summary>
        /// OperatorSSP property: 
        /// </summary>
        public virtual int OperatorSSP { get; set; }

        /// <summary>
        /// OperatorRights property: 
        /// </summary>
        public virtual int? OperatorRights { get; set; }

        /// <summary>
        /// override Object Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Equality uses only the composite key of OperatorProfileName and OperatorSSP, and
            // ignores OperatorRights. Two rows with the same profile and SSP but different rights
            // compare equal. Changing either key field while the object is in a set or dictionary
            // leaves it stored under a stale hash.
            DRARAVANOperatorSSP t = obj as DRARAVANOperatorSSP;
            if (t == null)
                return false;
            if (!Object.Equals(this.OperatorProfileName, t.OperatorProfileName))
                return false;
            if (!Object.Equals(this.OperatorSSP, t.OperatorSSP))
                return false;
            return true;
        }

        /// <summary>
        /// Get the hash code for this class
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash is built from the same two fields that Equals compares. A null
            // OperatorProfileName throws here, so the profile name must be set before the object
            // is hashed.
            int hash = 13;
            hash = (hash * 7) + OperatorProfileName.GetHashCode();
            hash = (hash * 7) + OperatorSSP.GetHashCode();
            return hash;
        }
    }
}
