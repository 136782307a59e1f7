using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : OperatorTenant table class.
 * 
 *  OperatorTenant table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// OperatorTenant table class
    /// </summary>
    public class DRARAVANOperatorTenant
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANOperatorTenant()
        {
        }

        /// <summary>
        /// OperatorProfileName property: Primary Key
        /// </summary>
        public virtual string OperatorProfileName { get; set; }

        /// <summary>
        /// OperatorTenant property: Primary Key
        /// </summary>
        public virtual int OperatorTenant { get; set; }

        /// <summary>
        /// OperatorRights property: 
        /// </summary>
        public virtual int? OperatorRights { get; set; }

        /// <summary>
        /// Profiles property: 
        /// </summary>
        public virtual DRARAVANOperatorProfile Profiles { get; set; }

        /// <summary>
        /// Tenant property: 
        /// </summary>
        public virtual Tenant Tenant { get; set; }

        /// <summary>
        /// override Object Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Only the OperatorProfileName and OperatorTenant key decides equality. OperatorRights
            // and the Profiles and Tenant navigations play no part, so two instances that differ
            // only in rights count as one row.
            DRARAVANOperatorTenant t = obj as DRARAVANOperatorTenant;
            if (t == null)
                return false;
            if (!Object.Equals(this.OperatorProfileName, t.OperatorProfileName))
                return false;
            if (!Object.Equals(this.OperatorTenant, t.OperatorTenant))
                return false;
            return true;
        }

        /// <summary>
        /// Get the hash code for this class
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash uses the same two key fields as Equals, so equal objects give equal hashes.
            // A null OperatorProfileName hashes as 0, so a tenant row created without its profile
            // name can still be hashed. For example, tenant 5 under a name hash of h gives (91+h)*7+5.
            int hash = 13;
            hash = (hash * 7) + (OperatorProfileName?.GetHashCode() ?? 0);
            hash = (hash * 7) + OperatorTenant.GetHashCode();
            return hash;
        }
    }
}
