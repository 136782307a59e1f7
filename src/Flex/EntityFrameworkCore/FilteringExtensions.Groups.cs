/*
 * Restricts a query of groups to those that routes, reached through the current operator's
 * profile, point at via routing-table keys. Explicit operator filtering takes precedence over
 * explicit tenant filtering, and only those two options change the query.
 */
using System;
using System.Linq;
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using LinqKit;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        public static IQueryable<Group> ApplyFiltering(this IQueryable<Group> self, DraravanFusionModel context,
            IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // Returning the query untouched when all five flags are false skips building any
            // filter expression.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled && !filteringOptions.TenantsFiltering && !filteringOptions.ExplicitOperatorFiltering && !filteringOptions.ExplicitTenantFiltering)
            {
                return self;
            }

            // A routing-table key equal to this constant matches every group, not just one.
            var allGroupKey = Guid.Parse("00000000-0000-0000-0000-00000000FFFF");

            if (filteringOptions.ExplicitOperatorFiltering)
            {
                // A group survives if any routing-table row, joined by RouteID to an explicit
                // route definition assigned to the operator's profile, carries the group's key or
                // the constant.
                return self.Where(group =>
                    context.RouteDefinitions
                        .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit
                                             && context.DRARAVANOperatorRoutes.Any(t =>
                                                 (t.OperatorProfileName == operatorStore.ProfileName) &&
                                                 (t.RouteID == definition.RouteID)))
                        .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                        .Select(rt => rt.UniqueKey.Value)
                        .Any(resultKey => resultKey == allGroupKey || resultKey == group.UniqueKey));
            }
            else if (filteringOptions.ExplicitTenantFiltering)
            {
                // Explicit routes count only if the operator has some tenant row and a
                // RouteTenants row links the route to one of those tenants; matching keys then
                // work as in the operator branch.
                return self.Where(p =>
                    context.RouteDefinitions
                        .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit
                                             && context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName)
                                             && context.RouteTenants.Any(t =>
                                                 context.DRARAVANOperatorTenants
                                                     .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                     .Select(p => p.OperatorTenant)
                                                     .ToList()
                                                     .Contains(t.TenantID.Value)
                                                 && t.RouteID == definition.RouteID))
                        .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                        .Select(definition => definition.UniqueKey.Value)
                        .Any(resultKey => resultKey == allGroupKey || resultKey == p.UniqueKey));
            }

            // Reached when only Operator, TenantsEnabled or TenantsFiltering is set, so those
            // flags alone leave every group visible.
            return self;
        }
    }
}
