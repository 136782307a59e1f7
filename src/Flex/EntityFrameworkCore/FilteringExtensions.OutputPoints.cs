using System;
using System.Data;
using System.Linq;
using System.Data.SqlTypes;
using Microsoft.EntityFrameworkCore;
using Z.EntityFramework.Plus;
using LinqKit;
using Flex.Authorization;
using Flex.Hardware.DataObjects;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// Applies the required filtering to output points
        /// </summary>
        /// <param name="self">The query to filter</param>
        /// <param name="context">The database context</param>
        /// <param name="operatorStore">The rights store of the current operator</param>
        /// <param name="filteringOptions">The filtering options to apply</param>
        /// <returns>The filtered query</returns>
        public static IQueryable<OutputPoint> ApplyFiltering(this IQueryable<OutputPoint> self,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            FilteringOptions filteringOptions)
        {
            // Return if filtering is disabled
            if (filteringOptions.Operator == false && filteringOptions.TenantsEnabled == false && filteringOptions.TenantsFiltering == false &&
                filteringOptions.ExplicitOperatorFiltering == false && filteringOptions.ExplicitTenantFiltering == false)
                return self;

            //Put in explicit filtering to override the defaults - to enable the operator and tenant filtering for the One-Point Fault report queries
            if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                // Create the predicate for returned routes
                var predicate = PredicateBuilder.New<OutputPoint>();
                // The first clause matches routes with FilterType 0 assigned to the operator
                // through DRARAVANOperatorRoutes, and admits a point when the routing table key equals
                // either the point's own key or its controller's key.
                predicate = predicate.Or(p => context.RouteDefinitions
                    .Where(definition =>
                        definition.FilterType == (int)RouteFilterType.Explicit &&
                        context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName &&
                                                           t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                        (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey ||
                                                                                               q == p.ControllerRecord.UniqueKey));

                // Append the operator routes to the returned routes
                predicate = predicate.Or(p => context.RouteDefinitions
                    .Where(definition =>
                        filteringOptions.Operator &&
                        definition.FilterType == (int)RouteFilterType.Operator &&
                        definition.OperatorProfileName == operatorStore.ProfileName)
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                        (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => q == p.ControllerRecord.UniqueKey));

                // Apply the predicate
                return self.Where(predicate);

            }

            //filter it on the operator - this is for the leak locator/alert list
            if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator == false)
            {
                // Reached only when ExplicitOperatorFiltering is set and Operator is off, so only
                // the DRARAVANOperatorRoutes assignment applies here; the profile-name routes of
                // FilterType.Operator are not added.
                var filterQuery = self;

                // Create the predicate for returned routes
                filterQuery = filterQuery.Where(p => context.RouteDefinitions
                    .Where(definition =>
                        definition.FilterType == (int)RouteFilterType.Explicit &&
                        context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName &&
                                                           t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                        (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey ||
                                                                                               q == p.ControllerRecord.UniqueKey));

                return filterQuery;
            }

            //Put in explicit filtering to override the defaults - to enable the tenant filtering for the ODCR download query
            if (filteringOptions.ExplicitTenantFiltering)
            {
                // ExplicitTenantFiltering is checked after both explicit operator branches, so it
                // only takes effect when ExplicitOperatorFiltering is off.
                var filterQuery = self;

                // Create the predicate
                filterQuery = filterQuery.Where(p => context.RouteDefinitions
                    .Where(definition =>
                        definition.FilterType == (int)RouteFilterType.Explicit &&
                        context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) &&
                        context.RouteTenants.Any(t => context.DRARAVANOperatorTenants
                                                          .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                          .Select(p => p.OperatorTenant).ToList().Contains(t.TenantID.Value) &&
                                                      t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                        (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey ||
                                                                                               q == p.ControllerRecord.UniqueKey));
                // An operator with no DRARAVANOperatorTenants rows fails the first Any inside the
                // query, so no route matches and the result is empty.
                return filterQuery;
            }

            // Operator takes precedence over tenant filtering: when both are enabled, only this
            // branch runs and tenant routes are never consulted.
            if (filteringOptions.Operator)
            {
                var filterQuery = self;
                // Unlike the explicit branches, this one matches on the controller's key only, so
                // a point whose own key is routed but whose controller's key is not is excluded.
                filterQuery = filterQuery.Where(p =>
                    context.RouteDefinitions
                        .Where(definition =>
                            filteringOptions.Operator &&
                            definition.FilterType == (int)RouteFilterType.Operator && 
                            definition.OperatorProfileName == operatorStore.ProfileName)
                        .Join(context.RoutingTables, definition => definition.RouteID,
                            j => j.RouteID,
                            (d, t) => t).Select(definition => definition.UniqueKey.Value)
                        .Any(q => q == p.ControllerRecord.UniqueKey));
                return filterQuery;
            }

            // Both TenantsEnabled and TenantsFiltering must be true; with only TenantsEnabled set
            // and every other flag off, control reaches the final return and the list is
            // unfiltered.
            if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                var filterQuery = self;

                // The route's TenantID must equal one of the operator's tenants in
                // DRARAVANOperatorTenants, and the point's controller key must appear in the routing
                // table for that route.
                filterQuery = filterQuery.Where(p => context.RouteDefinitions
                    .Where(definition =>
                        filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering && definition.FilterType == (int)RouteFilterType.Tenant &&
                        context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == operatorStore.ProfileName &&
                                                            t.OperatorTenant == definition.TenantID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID,
                        (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => q == p.ControllerRecord.UniqueKey));
                return filterQuery;
            }

            // Reached, for example, when TenantsEnabled is true but TenantsFiltering is false,
            // which gets past the opening check without matching any branch.
            return self;
        }
    }
}
