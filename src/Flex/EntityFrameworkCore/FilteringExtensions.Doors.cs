/*
 * Narrows a door query to the doors the current operator may see by matching the door's unique
 * key, or its controller's, against routing-table keys reached through route definitions. The
 * FilteringOptions flags choose a single branch, tested in a fixed order, so explicit operator
 * filtering takes precedence over explicit tenant, operator and tenant filtering. Every filter is
 * a correlated subquery over the context keyed by the operator's profile name, composed into the
 * returned query rather than evaluated here.
 */
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.EntityFrameworkCore
{
	public static partial class FilteringExtensions
	{
		public static IQueryable<Door> ApplyFiltering(this IQueryable<Door> self, DraravanFusionModel context, IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
		{
			// With every flag off the query is returned untouched, skipping all subquery
			// construction.
			if ((!filteringOptions.Operator) && (!filteringOptions.TenantsEnabled) && (!filteringOptions.TenantsFiltering) && (!filteringOptions.ExplicitOperatorFiltering) && (!filteringOptions.ExplicitTenantFiltering)) return self;

			// Both flags set: a door passes if it satisfies either the explicit-route or the
			// operator-route condition, combined with OR through the predicate builder.
			if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator)
			{
				var filter = LinqKit.PredicateBuilder.New<Door>();

				// Explicit routes count only when linked to this profile in the operator-route
				// table; both the door's own key and its controller's key may match.
				filter = filter.Or(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID)).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
				// Operator-type routes owned by the profile match on the controller key only,
				// never on the door's own key.
				filter = filter.Or(p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));

				return self.Where(filter);
			}
			else if (filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator == false)
			{
				return self.Where(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.RouteID == definition.RouteID)).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
			}
			else if (filteringOptions.ExplicitTenantFiltering) {
				// Explicit routes linked to any tenant of this operator; an operator with no
				// tenant rows sees no doors here.
				return self.Where(p => context.RouteDefinitions.Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName == operatorStore.ProfileName) && context.RouteTenants.Any(t => context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == operatorStore.ProfileName).Select(p => p.OperatorTenant).ToList().Contains(t.TenantID.Value) && t.RouteID == definition.RouteID)).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
			}
			else if (filteringOptions.Operator)
			{
				return self.Where(p => context.RouteDefinitions.Where(definition => filteringOptions.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));
			}
			else if (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
			{
				// Requires both tenant flags; the route's tenant must be one of the operator's
				// tenants.
				return self.Where(p => context.RouteDefinitions.Where(definition => filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering && definition.FilterType == (int)RouteFilterType.Tenant && context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == operatorStore.ProfileName && t.OperatorTenant == definition.TenantID)).Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t).Select(definition => definition.UniqueKey.Value).Any(q => p.ControllerRecord.UniqueKey == q));
			}

			// Reached, for example, when only TenantsEnabled is set: it passes the early check but
			// fits no branch, so all doors are returned.
			return self;
		}
	}
}
