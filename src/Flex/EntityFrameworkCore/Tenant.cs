/*
 * Holds one tenant row with a name, an optional group and rights mask, an ArchProfileName and two
 * lists.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class Tenant
    {
        public Tenant()
        {
            RightsMask = 0;
            // New tenants get the ArchProfileName Default and a RightsMask of 0, and both lists
            // start empty.
            ArchProfileName = "Default";

            Profiles = new List<DRARAVANOperatorTenant>();
            RouteTenants = new List<RouteTenant>();
        }

        public virtual int TenantID { get; set; }
        public virtual string TenantName { get; set; }
        public virtual string Description { get; set; }
        public virtual int? TenantGroup { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual string ArchProfileName { get; set; }

        public virtual IList<DRARAVANOperatorTenant> Profiles { get; set; }
        public virtual IList<RouteTenant> RouteTenants { get; set; }
    }
}
