/*
 * Restricts a query of MPG records to those reachable through routes the current operator profile
 * may see, depending on which FilteringOptions flags are set. Each rule takes RouteDefinitions of
 * one filter type and joins them to RoutingTables on RouteID. It then compares the resulting
 * unique keys with a record's own key or its controller record's key. The subqueries sit inside
 * Where expressions over the same context, so they become part of the returned query instead of
 * running here.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Flex.Hardware.DataObjects;
using LinqKit;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// The checks below run in order and the first matching branch returns, so only Operator
        /// and ExplicitOperatorFiltering are ever combined; for example, Operator=true with
        /// TenantsEnabled and TenantsFiltering also true takes the operator branch and ignores
        /// tenants.
        /// </summary>
        public static IQueryable<MPG> ApplyFiltering(this IQueryable<MPG> self, DraravanFusionModel context,
            Authorization.IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // With no flag set the query is returned unchanged.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled &&
                !filteringOptions.TenantsFiltering &&
                !filteringOptions.ExplicitOperatorFiltering && !filteringOptions.ExplicitTenantFiltering)
                return self;

            if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                var predicate = PredicateBuilder.New<MPG>();

                // Explicit rights (FilterType 0): routes granted to the operator's profile through
                // DRARAVANOperatorRoutes, joined to their routing table entries; a record matches
                // through its own key or its controller's key.
                predicate = predicate.Or(p => context.RouteDefinitions
                    .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                         context.DRARAVANOperatorRoutes.Any(t =>
                                             t.OperatorProfileName == operatorStore.ProfileName &&
                                             t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));

                // Operator-owned routes whose profile name equals the current one match only
                // through the controller record's key, never the record's own key; the Operator
                // check inside is always true in this branch.
                predicate = predicate.Or(p => context.RouteDefinitions
                    .Where(definition => filteringOptions.Operator &&
                                         definition.FilterType == (int)RouteFilterType.Operator &&
                                         definition.OperatorProfileName == operatorStore.ProfileName)
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.ControllerRecord.UniqueKey == q));

                // A record passes if either the explicit rule or the operator-owned rule holds for
                // it.
                return self.Where(predicate);
            }

            // The explicit rule on its own, used when operator-owned routes are not requested.
            if (filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
            {
                return self.Where(p => context.RouteDefinitions
                    .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                         context.DRARAVANOperatorRoutes.Any(t =>
                                             t.OperatorProfileName == operatorStore.ProfileName &&
                                             t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }

            // Reached only with ExplicitOperatorFiltering off. A route qualifies when one of its
            // RouteTenants rows names a tenant assigned to the operator profile; if the profile
            // has no tenants, the first Any fails and no record matches.
            if (filteringOptions.ExplicitTenantFiltering)
            {
                return self.Where(p => context.RouteDefinitions
                    .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                         context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) &&
                                         context.RouteTenants.Any(t =>
                                             context.DRARAVANOperatorTenants
                                                 .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                 .Select(p => p.OperatorTenant)
                                                 .ToList()
                                                 .Contains(t.TenantID.Value) &&
                                             t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }

            // Reached only when neither explicit flag is set; records match through the controller
            // keys of routes owned by the operator profile.
            if (filteringOptions.Operator)
            {
                return self.Where(p =>
                    context.RouteDefinitions
                        .Where(definition => filteringOptions.Operator &&
                                             definition.FilterType == (int)RouteFilterType.Operator &&
                                             definition.OperatorProfileName == operatorStore.ProfileName)
                        .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                        .Select(definition => definition.UniqueKey.Value)
                        .Any(q => p.ControllerRecord.UniqueKey == q));
            }

            // Both tenant flags are required. Tenant-type routes qualify when their TenantID is
            // one of the operator profile's tenants, and again only the controller key is
            // compared.
            if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                return self.Where(p =>
                    context.RouteDefinitions
                        .Where(definition => filteringOptions.TenantsEnabled &&
                                             filteringOptions.TenantsFiltering &&
                                             definition.FilterType == (int)RouteFilterType.Tenant &&
                                             context.DRARAVANOperatorTenants.Any(t =>
                                                 t.OperatorProfileName == operatorStore.ProfileName &&
                                                 t.OperatorTenant == definition.TenantID))
                        .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                        .Select(definition => definition.UniqueKey.Value)
                        .Any(q => p.ControllerRecord.UniqueKey == q));
            }

            // Reached when exactly one of TenantsEnabled and TenantsFiltering is set and every
            // other flag is off, which leaves the query unfiltered.
            return self;
        }
    }
}
