/*
 * Narrows an AccessArea query to the areas the current operator may see, depending on which
 * filtering flags are set. Each filter joins route definitions to routing tables and checks
 * whether a route's unique key matches the area's own key or its controller record's key. Branches
 * are tried in a fixed order, and only the first one that matches applies. The rights store's
 * profile name links each filter to the operator's route or tenant rows.
 */
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        /// <summary>
        /// Returns the input unchanged or with one Where added; the query is deferred, so the
        /// context and rights store must still be usable when it is enumerated.
        /// </summary>
        public static IQueryable<AccessArea> ApplyFiltering(this IQueryable<AccessArea> self, DraravanFusionModel context, IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
        {
            // With every flag off there is nothing to restrict, so all areas pass.
            if (!filteringOptions.Operator && !filteringOptions.TenantsEnabled && !filteringOptions.TenantsFiltering && !filteringOptions.ExplicitOperatorFiltering && !filteringOptions.ExplicitTenantFiltering)
                return self;

            // Precedence follows branch order. For example, with Operator false,
            // ExplicitOperatorFiltering false and ExplicitTenantFiltering true, the query reaches
            // the explicit tenant branch. With both explicit flags on, the tenant flag is ignored.
            if(filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
            {
                // The Or-combined clauses admit an area that meets either the explicit route rule
                // or the operator route rule.
                ExpressionStarter<AccessArea> starter = PredicateBuilder.New<AccessArea>();

                // Explicit routes are the ones linked to this operator's profile in the
                // operator-route table. A match on the area's own key or its controller's key
                // admits the area.
                starter = starter.Or(p => (from routeFilter in context.RouteDefinitions
                                            where routeFilter.FilterType == (int)RouteFilterType.Explicit
                                                    && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == routeFilter.RouteID)
                                            join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                            select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey || q == p.ControllerRecord.UniqueKey));

                // Operator routes carry the profile name directly, and only the controller's key
                // is compared.
                starter = starter.Or(p => (from routeFilter in context.RouteDefinitions
                                           where filteringOptions.Operator && routeFilter.FilterType == (int)RouteFilterType.Operator && routeFilter.OperatorProfileName == operatorStore.ProfileName
                                           join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                           select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.ControllerRecord.UniqueKey));

                return self.Where(starter);
            }else if(filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
            {
                // Applies the same explicit route rule on its own, with no operator routes.
                return self.Where(p => (from routeFilter in context.RouteDefinitions
                                            where routeFilter.FilterType == (int)RouteFilterType.Explicit
                                                    && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == routeFilter.RouteID)
                                            join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                            select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey || q == p.ControllerRecord.UniqueKey));
            }
            else if(filteringOptions.ExplicitTenantFiltering)
            {
                ExpressionStarter<AccessArea> starter = PredicateBuilder.New<AccessArea>();

                // An explicit route qualifies when the operator has at least one tenant and a
                // route-tenant row for that route names one of those tenants. An operator with no
                // tenant rows gets no areas here.
                starter = starter.Or(p => (from routeFilter in context.RouteDefinitions
                                           where
                                            routeFilter.FilterType == (int)RouteFilterType.Explicit &&
                                            context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) &&
                                            context.RouteTenants.Any(t => context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == operatorStore.ProfileName).Select(p => p.OperatorTenant).ToList().Contains(t.TenantID.Value) && t.RouteID == routeFilter.RouteID)
                                           join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                           select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.UniqueKey || q == p.ControllerRecord.UniqueKey));


                return self.Where(starter);
            }else if(filteringOptions.Operator)
            {
                ExpressionStarter<AccessArea> starter = PredicateBuilder.New<AccessArea>();

                // Applies only the operator-route rule, matching on the controller's key.
                starter = starter.Or(p => (from routeFilter in context.RouteDefinitions
                                           where filteringOptions.Operator && routeFilter.FilterType == (int)RouteFilterType.Operator && routeFilter.OperatorProfileName == operatorStore.ProfileName
                                           join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                           select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.ControllerRecord.UniqueKey));

                return self.Where(starter);
            }
            else if(filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
            {
                ExpressionStarter<AccessArea> starter = PredicateBuilder.New<AccessArea>();


                // Tenant routes carry a tenant ID, and the route qualifies when that ID is one of
                // the operator's tenants; only the controller's key is compared.
                starter = starter.Or(p => (from routeFilter in context.RouteDefinitions
                                           where filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering && routeFilter.FilterType == (int)RouteFilterType.Tenant
                                           && context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.OperatorTenant == routeFilter.TenantID)
                                           join route in context.RoutingTables on routeFilter.RouteID equals route.RouteID
                                           select route).Select(definition => definition.UniqueKey.Value).Any(q => q == p.ControllerRecord.UniqueKey));

                return self.Where(starter);
            }

            // Reached when only one of TenantsEnabled or TenantsFiltering is set, which leaves the
            // query unfiltered.
            return self;
        }
    }
}
