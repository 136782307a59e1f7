/*
 * Restricts a TimeSchedule query to rows the current operator may see, by building predicates over
 * route definitions, operator-route and operator-tenant links and routing tables that EF
 * translates into SQL subqueries. The flags in FilteringOptions pick one branch, tested in a fixed
 * order, and only that branch's predicate is applied. Explicit routes match a schedule by its own
 * UniqueKey or its set record's UniqueKey. Operator and tenant routes match through the
 * controllers attached to the schedule's set record.
 */
using System.Linq.Expressions;
using Flex.Authorization;
using LinqKit;
using Flex.Hardware.DataObjects;

namespace Flex.EntityFrameworkCore;

public static partial class FilteringExtensions
{
    /// <summary>
    ///     Adds filtering to queries based upon the state of the logged in <see cref="Operator" />.
    ///     The approach used is based upon generating queries that can be processed by Entity Framework (EF) and then
    ///     converted to the appropriate SQL.
    /// </summary>
    public static IQueryable<TimeSchedule> ApplyFiltering(this IQueryable<TimeSchedule> self, DraravanFusionModel context,
        IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
    {
        // When all five flags are false there is nothing to restrict, so the query goes back
        // untouched and no subqueries are added.
        if (!filteringOptions.Operator
            && !filteringOptions.TenantsEnabled
            && !filteringOptions.TenantsFiltering
            && !filteringOptions.ExplicitOperatorFiltering
            && !filteringOptions.ExplicitTenantFiltering)
        {
            // The same IQueryable is returned, so callers can keep composing on it.
            return self;
        }

        // Branches are checked in order, so explicit operator filtering wins over explicit tenant
        // filtering. For example, with ExplicitOperatorFiltering and ExplicitTenantFiltering both
        // set, tenant routes are never consulted.
        if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
        {
            // add operator predicate to query
            var operatorFilter = PredicateBuilder.New<TimeSchedule>();
            // FilterType 0 routes reach the operator only through DRARAVANOperatorRoutes; a schedule
            // matches when a routed UniqueKey equals its own key or its set record's key.
            operatorFilter = operatorFilter.Or(p => context.RouteDefinitions
                .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                     context.DRARAVANOperatorRoutes.Any(t =>
                                         t.OperatorProfileName == operatorStore.ProfileName &&
                                         t.RouteID == definition.RouteID))
                .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                .Select(definition => definition.UniqueKey!.Value)
                .Any(q => q == p.UniqueKey || p.TimeScheduleSetRecord.UniqueKey == q));
            // The second Or adds routes owned directly by the operator's profile. These match when
            // any controller on the schedule's set record has a routed UniqueKey, so a schedule
            // passes if it is reached through either kind of route.
            operatorFilter = operatorFilter.Or(p => context.RouteDefinitions
                .Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator &&
                                     definition.OperatorProfileName == operatorStore.ProfileName)
                .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                .Select(definition => definition.UniqueKey!.Value)
                .Any(q => p.TimeScheduleSetRecord.MercuryControllers.Any(c => c.UniqueKey == q)));

            // The OR-combined expression is passed to Where as a single predicate, so both route
            // checks are translated into one SQL WHERE clause.
            return self.Where(operatorFilter);
        }
        else if (filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator)
        {
            // add operator predicate to query
            return self
                .Where(p => context.RouteDefinitions
                    .Where(definition =>
                        definition.FilterType == (int)RouteFilterType.Explicit &&
                        context.DRARAVANOperatorRoutes.Any(t =>
                            t.OperatorProfileName == operatorStore.ProfileName &&
                            t.RouteID == definition.RouteID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey!.Value)
                    .Any(q => q == p.UniqueKey || p.TimeScheduleSetRecord.UniqueKey == q));
        }
        else if (filteringOptions.ExplicitTenantFiltering)
        {
            // A fresh PredicateBuilder is started here, and only one Or is added to it, so the
            // result is just the explicit-tenant test.
            var filter = PredicateBuilder.New<TimeSchedule>();
            // An explicit route qualifies only when the operator has at least one tenant row and
            // some RouteTenants entry for that route carries one of those tenant IDs. For example,
            // an operator in tenants 3 and 5 sees routes linked to tenant 3 or 5. A matched
            // UniqueKey must equal the schedule's key or its set record's key.
            filter = filter.Or(p => context.RouteDefinitions
                .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit &&
                                     context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) &&
                                     context.RouteTenants.Any(t => context.DRARAVANOperatorTenants
                                                                       .Where(p => p.OperatorProfileName == operatorStore.ProfileName)
                                                                       .Select(p => p.OperatorTenant).ToList()
                                                                       .Contains(t.TenantID!.Value) &&
                                                                   t.RouteID == definition.RouteID))
                .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                .Select(definition => definition.UniqueKey!.Value)
                .Any(q => q == p.UniqueKey || p.TimeScheduleSetRecord.UniqueKey == q));
            // Operator flags are not checked on this path, so operator-owned routes add nothing to
            // the result here.
            return self.Where(filter);
        }
        else if (filteringOptions.Operator)
        {
            // add operator predicate to query
            return self
                .Where(p => context.RouteDefinitions
                    .Where(definition =>
                        filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator &&
                        definition.OperatorProfileName == operatorStore.ProfileName)
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey!.Value)
                    .Any(q => p.TimeScheduleSetRecord.MercuryControllers.Any(c => c.UniqueKey == q)));
        }
        else if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            // add tenant predicate to query
            return self
                .Where(p => context.RouteDefinitions
                    .Where(definition =>
                        filteringOptions.TenantsEnabled &&
                        filteringOptions.TenantsFiltering &&
                        definition.FilterType == (int)RouteFilterType.Tenant &&
                        context.DRARAVANOperatorTenants.Any(t =>
                            t.OperatorProfileName == operatorStore.ProfileName &&
                            t.OperatorTenant == definition.TenantID))
                    .Join(context.RoutingTables, definition => definition.RouteID, j => j.RouteID, (d, t) => t)
                    .Select(definition => definition.UniqueKey!.Value)
                    .Any(q => p.TimeScheduleSetRecord.MercuryControllers.Any(c => c.UniqueKey == q)));
        }

        // This is reached when some flag is set but no branch applies, for example TenantsEnabled
        // without TenantsFiltering. In that case the query comes back unfiltered.
        return self;
    }
}
