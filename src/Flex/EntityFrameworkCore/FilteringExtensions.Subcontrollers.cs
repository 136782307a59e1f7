/*
 * Narrows a Subcontroller query to the rows the current operator profile may see, according to the
 * flags in the filtering options. Every filter is a subquery over route definitions, joined to
 * routing tables by RouteID, whose UniqueKey values are compared with the subcontroller's key or
 * its controller record's key. Branches are tested in a fixed order and the first one that applies
 * returns. If no branch applies, the query comes back unfiltered.
 */
using Flex.Authorization;
using Flex.Hardware.DataObjects;
using LinqKit;

namespace Flex.EntityFrameworkCore
{
  public static partial class FilteringExtensions
  {
    public static IQueryable<Subcontroller> ApplyFiltering(this IQueryable<Subcontroller> self, DraravanFusionModel context,IOperatorRightsStore operatorStore, FilteringOptions filteringOptions)
    {
      // With all five flags false, no filtering is applied at all.
      if(!filteringOptions.Operator
            && !filteringOptions.TenantsEnabled
            && !filteringOptions.TenantsFiltering
            && !filteringOptions.ExplicitOperatorFiltering
            && !filteringOptions.ExplicitTenantFiltering)
        return self;
        
      // LinqKit's PredicateBuilder joins the explicit and operator conditions with Or into one
      // expression, so a row is kept if it matches either one.
      if(filteringOptions.ExplicitOperatorFiltering && filteringOptions.Operator) {
        var operatorQuery = PredicateBuilder.New<Subcontroller>();
        // Explicit routes count only when DRARAVANOperatorRoutes links their RouteID to this
        // profile. A match on either the subcontroller's own key or its controller's key is
        // enough.
        operatorQuery = operatorQuery.Or(p => context.RouteDefinitions
                      .Where(definition => definition.FilterType==(int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t=>t.OperatorProfileName==operatorStore.ProfileName && t.RouteID==definition.RouteID))
                      .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                      .Select(definition => definition.UniqueKey.Value)
                      .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
        // Operator routes are those whose OperatorProfileName is this profile. Only the controller
        // record's key is compared here, not the subcontroller's own key.
        operatorQuery = operatorQuery.Or(p => context.RouteDefinitions
                      .Where(definition => filteringOptions.Operator && definition.FilterType==(int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
                      .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                      .Select(definition => definition.UniqueKey.Value)
                      .Any(q => p.ControllerRecord.UniqueKey == q));
                      
        return (self.Where(operatorQuery));
      }
      
      // Explicit operator routes alone, with the same key rule as the combined branch.
      if(filteringOptions.ExplicitOperatorFiltering && !filteringOptions.Operator) {
        return self.Where(p => context.RouteDefinitions
                      .Where(definition => definition.FilterType==(int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t=>t.OperatorProfileName==operatorStore.ProfileName && t.RouteID==definition.RouteID))
                      .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                      .Select(definition => definition.UniqueKey.Value)
                      .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
      }
      
      // Runs only when ExplicitOperatorFiltering is false, since both earlier branches return when
      // it is set. It keeps explicit routes that RouteTenants ties to any tenant assigned to this
      // profile, and the profile must have at least one tenant.
      if(filteringOptions.ExplicitTenantFiltering) {
        return self.Where(p => context.RouteDefinitions
                      .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit
                                && context.DRARAVANOperatorTenants.Any(p => p.OperatorProfileName==operatorStore.ProfileName)
                                && context.RouteTenants.Any(t => context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName==operatorStore.ProfileName).Select(p=>p.OperatorTenant).ToList().Contains(t.TenantID.Value)
                                                              && t.RouteID == definition.RouteID))
                      .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
                      .Select(definition => definition.UniqueKey.Value)
                      .Any(q => p.UniqueKey == q || p.ControllerRecord.UniqueKey == q));
      }
      
      // Reached only when both explicit flags are false, and matches controller keys only.
      if(filteringOptions.Operator) {
        return self.Where(p => context.RouteDefinitions
          .Where(definition =>
            filteringOptions.Operator && definition.FilterType==(int)RouteFilterType.Operator && definition.OperatorProfileName == operatorStore.ProfileName)
          .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
          .Select(definition => definition.UniqueKey.Value)
          .Any(q => p.ControllerRecord.UniqueKey == q));
      }
      
      // Tenant routes count only when their TenantID is one of the profile's tenants, and both
      // tenant flags must be true.
      if(filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering) {
        return self.Where(p => context.RouteDefinitions
          .Where(definition => filteringOptions.TenantsEnabled
                                && filteringOptions.TenantsFiltering
                                && definition.FilterType==(int)RouteFilterType.Tenant
                                && context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName==operatorStore.ProfileName && t.OperatorTenant == definition.TenantID))
          .Join(context.RoutingTables, j => j.RouteID, j => j.RouteID, (d, t) => t)
          .Select(definition => definition.UniqueKey.Value)
          .Any(q => p.ControllerRecord.UniqueKey == q));
      }
      
      // For example, TenantsEnabled true with TenantsFiltering false and every other flag false
      // ends here unfiltered.
      return self;
    }
  }
}
