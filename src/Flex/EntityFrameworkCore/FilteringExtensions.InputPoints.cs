/*
 * Restricts an InputPoint query to the points an operator profile may see, based on flags in
 * FilteringOptions. Each filtering branch picks RouteDefinitions by filter type and by the
 * profile's route or tenant assignments. It joins them to RoutingTables on RouteID and keeps a
 * point when a resulting UniqueKey matches the point's key or its controller's key. Branches are
 * tested in order and only the first match applies, so explicit operator filtering wins over
 * explicit tenant filtering, and operator filtering wins over tenant filtering.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.EntityFrameworkCore
{
    using Flex.Authorization;
    using Flex.Hardware.DataObjects;

    using LinqKit;

    public static partial class FilteringExtensions
    {
        /// <summary>
        /// The context and operator store are captured inside the expressions, so they must still
        /// be usable when the query is enumerated, not only when this method returns.
        /// </summary>
        public static IQueryable<InputPoint> ApplyFiltering(this IQueryable<InputPoint> self, DraravanFusionModel context, IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // With no flag set, the query is returned unchanged and every point stays visible.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled && !filteringOptions.TenantsFiltering && !filteringOptions.ExplicitOperatorFiltering && !filteringOptions.ExplicitTenantFiltering)
            {
                return self;
            }
            else if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                // The two route conditions are combined with Or, so a point passes if either its
                // explicit routes or the profile's own operator routes reach it.
                ExpressionStarter<InputPoint> predicate = PredicateBuilder.New<InputPoint>();

                // FilterType 0 routes assigned to the profile through DRARAVANOperatorRoutes match a
                // point by its own key or by its controller's key.
                predicate = predicate.Or(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                    .Join(
                        context.RoutingTables,
                        j => j.RouteID,
                        j => j.RouteID,
                        (d, t) => t
                    )
                    .Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));

                // Routes owned directly by the profile match only on the controller's key. For
                // example, a point whose own key is in such a routing table, but whose
                // controller's key is not, fails this condition.
                predicate = predicate.Or(p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
                    .Join(
                        context.RoutingTables,
                        j => j.RouteID,
                        j => j.RouteID,
                        (d, t) => t
                    )
                    .Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));

                // Both conditions are evaluated together in a single Where.
                return self.Where(predicate);
            }
            else if (filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
            {
                return self.Where(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID))
                .Join(
                    context.RoutingTables,
                    j => j.RouteID,
                    j => j.RouteID,
                    (d, t) => t
                )
                .Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.ExplicitTenantFiltering)
            {
                // Explicit routes count here when one of their RouteTenants rows names a tenant
                // assigned to the profile. A profile with no DRARAVANOperatorTenants rows gets no
                // points.
                return self.Where(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) && context.RouteTenants.Any(t => context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == operatorStore.ProfileName).Select(p => p.OperatorTenant).ToList().Contains(t.TenantID.Value) && t.RouteID == definition.RouteID))
                .Join(
                    context.RoutingTables,
                    j => j.RouteID,
                    j => j.RouteID,
                    (d, t) => t
                )
                .Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.Operator)
            {
                // Reached only when both explicit flags are off. Only routes owned by the profile
                // apply, matched on the controller's key.
                return self.Where(p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
                .Join(
                    context.RoutingTables,
                    j => j.RouteID,
                    j => j.RouteID,
                    (d, t) => t
                )
                .Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));
            }
            else if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                // Both tenant flags must be set. Tenant routes count when their TenantID is one of
                // the profile's tenants, and they match on the controller's key.
                return self.Where(p => context.RouteDefinitions.Where(definition => filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering && definition.FilterType == (int)RouteFilterType.Tenant && context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.OperatorTenant == definition.TenantID))
                .Join(
                    context.RoutingTables,
                    j => j.RouteID,
                    j => j.RouteID,
                    (d, t) => t
                )
                .Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));
            }

            // Reached when a flag is set but no branch applies, for example TenantsEnabled without
            // TenantsFiltering, so the query comes back unfiltered.
            return self;
        }
    }
}
