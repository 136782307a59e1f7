/*
 * Narrows a query of controllers to those whose UniqueKey appears in a routing-table row that is
 * joined by RouteID to a route definition visible to the current operator profile. The flags in
 * FilteringOptions pick one branch in a fixed priority: explicit operator filtering, then explicit
 * tenant filtering, then operator ownership, then tenant filtering. Each branch is a correlated
 * subquery over the context's sets, kept inside the IQueryable expression, so no rows are loaded
 * while the filter is built. If the flags select no branch, the query is returned unchanged.
 */
using System.Linq;
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using LinqKit;
namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// Extends any controller query; operatorStore.ProfileName is the profile that every branch
        /// compares route ownership or assignments against.
        /// </summary>
        public static IQueryable<Controller> ApplyFiltering(
                    this IQueryable<Controller> self,
                    DraravanFusionModel context,
                    IOperatorRightsStore operatorStore,
                    FilteringOptions filteringOptions)
        {
            // The query passes through unfiltered only when all five flags are false. Branch order
            // matters after this: with both ExplicitOperatorFiltering and TenantsFiltering set,
            // only the explicit-operator branch runs and tenant rules are ignored.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled && !filteringOptions.TenantsFiltering && !filteringOptions.ExplicitOperatorFiltering && !filteringOptions.ExplicitTenantFiltering)
            { 
                return self;
            }
            else if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                // Combines two rules with OR: routes assigned to the operator's profile through
                // DRARAVANOperatorRoutes with FilterType 0, and routes owned by the profile with
                // FilterType 1. A controller matching either one is kept.
                var expression = (LinqKit.ExpressionStarter<Controller>)
                    PredicateBuilder.New<Controller>()
                    .Or(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q))
                    .Or(p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.OperatorProfileName == operatorStore.ProfileName && definition.FilterType == (int)RouteFilterType.Operator)
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q));
                // The ExpressionStarter converts to an expression tree, so both OR'ed subqueries
                // are translated together with the rest of the query.
                return self.Where(expression);
            }
            else if (filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
            {
                // Only the FilterType 0 routes assigned to the profile through DRARAVANOperatorRoutes
                // count here; FilterType 1 routes owned by the profile are ignored.
                return self.Where(
                     p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                      .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                      .Select(definition => definition.UniqueKey.Value)
                      .Any(q => p.UniqueKey == q));
            }
            else if (filteringOptions.ExplicitTenantFiltering)
            {
                // A Explicit-type route counts here only if the profile has at least one
                // operator-tenant row and some RouteTenants row for that route carries a TenantID
                // from the profile's tenant list.
                return self.Where(
                        p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit
                            && context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName)
                            && context.RouteTenants.Any(t => context.DRARAVANOperatorTenants
                                .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                .Select(p => p.OperatorTenant).ToList().Contains(t.TenantID.Value)
                                && t.RouteID == definition.RouteID))
                         .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                         .Select(definition => definition.UniqueKey.Value)
                         .Any(q => p.UniqueKey == q)
                     );
            }
            else if (filteringOptions.Operator)
            {
                // Keeps controllers on Operator-type routes whose OperatorProfileName is the
                // current profile; the Operator flag inside the lambda is already known true in
                // this branch.
                return self.Where(
                    p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.OperatorProfileName == operatorStore.ProfileName && definition.FilterType == (int)RouteFilterType.Operator)
                    .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey.Value)
                    .Any(q => p.UniqueKey == q)
                );
            }
            else if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                       // Reached only when neither explicit flag nor Operator is set, and it needs
                       // both tenant flags. A Tenant-type route matches when its own TenantID
                       // equals one of the profile's tenants.
                       return self.Where(
                           p => context.RouteDefinitions.Where(definition =>
                               filteringOptions.TenantsEnabled
                               && filteringOptions.TenantsFiltering
                               && definition.FilterType == (int)RouteFilterType.Tenant
                               && context.DRARAVANOperatorTenants.Any(t =>
                                   t.OperatorProfileName == operatorStore.ProfileName
                                   && t.OperatorTenant == definition.TenantID))
                            .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                            .Select(definition => definition.UniqueKey.Value)
                            .Any(q => p.UniqueKey == q));
            }
            // Reached when some flag is set but none of the branch conditions hold, for example
            // TenantsEnabled alone without TenantsFiltering; the query then stays unfiltered.
            return self;
        }
    }
}
