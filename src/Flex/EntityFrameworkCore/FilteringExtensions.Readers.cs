/*
 * Narrows a query of readers to those the current operator may see, by turning routing rules into
 * subqueries inside the same LINQ expression. Route definitions are joined to routing-table rows
 * with the same RouteID, and those rows' unique keys are compared with the reader's own key or its
 * controller's key. The filtering flags, checked in a fixed order, choose which kind of route
 * applies, and the query comes back unfiltered when no branch applies.
 */
using Flex.Authorization;
using System.Linq;
using System.Linq.Expressions;

using LinqKit;
using Flex.Hardware.DataObjects;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// Only builds the Where clause: nothing runs until the caller enumerates the result, and
        /// the context and operatorStore.ProfileName are captured into the expression for that
        /// later translation.
        /// </summary>
        public static IQueryable<Reader> ApplyFiltering(this IQueryable<Reader> self, DraravanFusionModel context, IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // With all five flags off no branch below could apply, so the query is returned as is.
            if (!filteringOptions.Operator 
                && !filteringOptions.TenantsEnabled 
                && !filteringOptions.TenantsFiltering 
                && !filteringOptions.ExplicitOperatorFiltering
                && !filteringOptions.ExplicitTenantFiltering)
            {
                return self;
            }

            // Combine the predicates together in an 'OR' fasion for the user
            // to be able to see readers available on either one route, or another
            if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                // Branches are tried top to bottom, so flag combinations resolve by precedence.
                // With both explicit flags set, tenant routes are ignored. With Operator and
                // ExplicitTenantFiltering set but not ExplicitOperatorFiltering, the tenant branch
                // wins and operator-owned routes are ignored. Here the two route kinds are
                // combined with Or, so one match is enough.
                var predicate = PredicateBuilder.New<Reader>();

                // An explicit route counts only when a DRARAVANOperatorRoutes row links this
                // operator's profile to it. The join keeps the routing-table row, so the UniqueKey
                // read next is the routing table's, and it may match the reader itself or its
                // controller.
                predicate = predicate.Or(p => context.RouteDefinitions
                                                .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                                                .Join(context.RoutingTables,
                                                    j => j.RouteID, j => j.RouteID, (d, t) => t
                                                )
                                                .Select(definition => definition.UniqueKey.Value)
                                                .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));


                // Operator-type routes are matched directly on OperatorProfileName and only
                // against the controller's key, so a reader listed under its own key passes only
                // through the explicit term.
                predicate = predicate.Or(p => context.RouteDefinitions
                                                .Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
                                                .Join(context.RoutingTables,
                                                    j => j.RouteID, j => j.RouteID, (d, t) => t
                                                )
                                                .Select(definition => definition.UniqueKey.Value)
                                                .Any(q => p.ControllerRecord.UniqueKey == q));

                // A reader is kept when either term holds, and it appears once even if both match,
                // since this only filters rows.
                return self.Where(predicate);
            }
            else if (filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
            {
                // Same explicit-route test as the first term above, used alone when operator-owned
                // routes are not requested.
                return self.Where(p => context.RouteDefinitions
                                            .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                                            .Join(context.RoutingTables,
                                                 j => j.RouteID, j => j.RouteID, (d, t) => t
                                            )
                                            .Select(definition => definition.UniqueKey.Value)
                                            .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.ExplicitTenantFiltering)
            {
                // A route qualifies when the operator has at least one tenant row and the route
                // has a RouteTenants entry whose TenantID is among the operator's tenants. For
                // example, an operator with tenants 3 and 5 sees readers under an explicit route
                // tenanted to 5, but not under one tenanted only to 4.
                return self.Where(p => context.RouteDefinitions
                                            .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorTenants
                                                                                                                                .Any(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                                && context.RouteTenants
                                                                    .Any(t => context.DRARAVANOperatorTenants
                                                                                    .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                                                    .Select(p => p.OperatorTenant)
                                                                                    .ToList()
                                                                                    .Contains(t.TenantID.Value)
                                                                            && t.RouteID == definition.RouteID))
                                            .Join(context.RoutingTables,
                                                j => j.RouteID, j => j.RouteID, (d, t) => t
                                            )
                                            .Select(definition => definition.UniqueKey.Value)
                                            .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.Operator)
            {
                // Reached only when both explicit flags are off; applies the same operator-route
                // test as the second term of the combined branch.
                return self.Where(p => context.RouteDefinitions
                                            .Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
                                            .Join(context.RoutingTables,
                                                    j => j.RouteID, j => j.RouteID, (d, t) => t
                                            )
                                            .Select(definition => definition.UniqueKey.Value)
                                            .Any(q => p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                // Tenant routes are matched on the route's own TenantID against the operator's
                // tenant rows rather than through RouteTenants, and only the controller key is
                // compared. Both tenant flags are required.
                return self.Where(p => context.RouteDefinitions
                                            .Where(definition => filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering && definition.FilterType == (int)RouteFilterType.Tenant && context.DRARAVANOperatorTenants
                                                                                                                                                                .Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.OperatorTenant == definition.TenantID))
                                            .Join(context.RoutingTables,
                                                j => j.RouteID, j => j.RouteID, (d, t) => t
                                            )
                                            .Select(definition => definition.UniqueKey.Value)
                                            .Any(q => p.ControllerRecord.UniqueKey == q));
            }

            // Reached only when exactly one of TenantsEnabled or TenantsFiltering is set, so the
            // readers are left unfiltered.
            return self;
        }
    }
}
