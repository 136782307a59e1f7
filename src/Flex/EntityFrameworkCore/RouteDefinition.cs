using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public partial class RouteDefinition
    {
        public RouteDefinition()
        {
            // FilterType - Filter by Enum of "Everything" - This MUST set when creating route programatically
            FilterType = 0;

            // TenantID - Tenant 1 - This field is unused but app code requires this be set
            TenantID = 0;

            // Child lists start empty so routing entries and tenants can be added before saving.
            RoutingTables = new List<RoutingTable>();
            RouteTenants = new List<RouteTenant>();
            DRARAVANOperatorRoutes = new List<DRARAVANOperatorRoute>();
        }

        /// <summary>
        /// Index is the row key; RouteID is the nullable link used by child rows.
        /// </summary>
        public virtual int Index { get; set; }
        public virtual int? RouteID { get; set; }
        public virtual string RouteDescription { get; set; }
        public virtual int FilterType { get; set; }
        public virtual string OperatorProfileName { get; set; }
        public virtual int TenantID { get; set; }

        public virtual IList<RoutingTable> RoutingTables { get; set; }

        public virtual DRARAVANOperatorProfile OperatorProfile { get; set; }
        public virtual IList<RouteTenant> RouteTenants { get; set; }
        public virtual IList<DRARAVANOperatorRoute> DRARAVANOperatorRoutes { get; set; }
    }
}
