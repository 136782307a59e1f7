/*
 * Joins a tenant to a route definition through nullable TenantID and RouteID, keyed by Index. The
 * empty constructor sets nothing, so both ids start null.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class RouteTenant
    {
        public RouteTenant()
        {

        }

        public virtual int Index { get; set; }
        public virtual int? TenantID { get; set; }
        public virtual int? RouteID { get; set; }

        public virtual Tenant Tenant { get; set; }
        public virtual RouteDefinition RouteDefinition { get; set; }
    }
}
