/*
 * Narrows a query of access levels to those reached through explicit routes granted to the current
 * operator profile, either directly or through its tenants. The returned query is only composed
 * here and runs when the caller enumerates it.
 */
using System;
using System.Linq;
using System.Security;
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// Only one filter is applied: explicit operator filtering wins when both explicit flags
        /// are set.
        /// </summary>
        public static IQueryable<AccessLevelDescription> ApplyFiltering(
            this IQueryable<AccessLevelDescription> self, DraravanFusionModel context,
            IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // With every flag off, the query passes through untouched.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled &&
                !filteringOptions.TenantsFiltering && !filteringOptions.ExplicitOperatorFiltering &&
                !filteringOptions.ExplicitTenantFiltering)
            {
                return self;
            }

            if (filteringOptions.ExplicitOperatorFiltering)
            {
                // An access level is kept when its own key or its controller's key equals the key
                // of a routing table row whose route is explicit and listed for the operator's
                // profile.
                return self.Where(p =>
                    context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                                                 context.DRARAVANOperatorRoutes.Any(t =>
                                                                     t.OperatorProfileName == operatorStore.ProfileName &&
                                                                     t.RouteID == definition.RouteID))
                        .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                            (d, t) => t)
                        .Select(result => result.UniqueKey.Value)
                        .Any(q => p.ControllerRecord.UniqueKey == q || p.UniqueKey == q));
            }

            else if (filteringOptions.ExplicitTenantFiltering)
            {
                // Same match, but the route qualifies through a route-tenant link to any tenant of
                // the operator's profile, and the profile needs at least one tenant row.
                return self.Where(p =>
                    context.RouteDefinitions.Where(definition =>
                            definition.FilterType == (int)RouteFilterType.Explicit &&
                            context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) &&
                            context.RouteTenants.Any(t =>
                                context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                    .Select(p => p.OperatorTenant).ToList().Contains(t.TenantID!.Value) &&
                                t.RouteID == definition.RouteID))
                        .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                            (d, t) => t)
                        .Select(definition => definition.UniqueKey.Value)
                        .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }

            // Reached when only Operator, TenantsEnabled or TenantsFiltering are set, so the query
            // comes back unfiltered.
            return self;
        }
    }
}
