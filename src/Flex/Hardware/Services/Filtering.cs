/*
 * Works out which routed items the current operator profile may see, from station-wide settings
 * rows and the profile's route and tenant assignments. RetrieveOptions or RetrieveOptionsAsync
 * reads the enabled settings, plus whether the profile has explicit routes, into a
 * FilteringOptions. AllowedItems or AllowedItemsAsync then turn those options into one of several
 * queries over route definitions joined to routing tables. Options, allowed items and tenant IDs
 * are each cached in instance fields on first load, shared by the sync and async methods. Tenants
 * reads the profile's tenant IDs only when segregation is enabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;

using LinqKit;

using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Services
{
  /// <summary>
  /// One instance holds the per-profile caches below, so the instance's lifetime decides how long
  /// its results stay fixed.
  /// </summary>
  internal class Filtering : IFiltering
  {
    /// <summary>
    /// Settings rows are matched on this station name, and the four names below select which rows
    /// count.
    /// </summary>
    private const string Station = "GLOBALDNA";
    private const string Operator = "Use Operator SSP Lists";
    private const string TenantsEnabled = "Uses Segregation";
    private const string TenantsFiltering = "Uses Segregation-SSP Lists";
    private const string ExplicitTenantFiltering = "Uses Tenant Filtering";

    /// <summary>
    /// Each method creates and disposes its own short-lived context from this factory rather than
    /// holding one.
    /// </summary>
    private readonly IDbContextFactory<DraravanFusionModel> _factory;
    private readonly Authorization.IOperatorRightsStore _rightsStore;
    /// <summary>
    /// These three caches are filled lazily on first use and never cleared, so later calls return
    /// the first result even if the database or the profile's rights change.
    /// </summary>
    private FilteringOptions _options;
    private FilteredItem[] _filteredItems;
    private int[] _tenants;

    public Filtering(IDbContextFactory<DraravanFusionModel> factory, Authorization.IOperatorRightsStore rightsStore)
    {
      _factory = factory;
      _rightsStore = rightsStore;
    }

    /// <summary>
    /// Retrieve current filtering options from the database.
    /// </summary>
    public async Task<FilteringOptions> RetrieveOptionsAsync()
    {
      if (_options != null)
        return _options;

      await using var context = await _factory.CreateDbContextAsync();

      // Only rows switched on with ValueSetting1 equal to 1 are loaded, so a missing row and a row
      // with any other value both leave the matching flag false.
      var result = await context.DRARAVANSettings.Where(p => p.StationName == Station &&
                                                        p.ValueSetting1 == 1 &&
                                                        (p.SettingName == Operator ||
                                                         p.SettingName == TenantsEnabled ||
                                                         p.SettingName == TenantsFiltering ||
                                                         p.SettingName == ExplicitTenantFiltering))
                                .AsNoTracking()
                                .ToArrayAsync();

      // FetchAsync turns the rows into flags, runs a second query for explicit routes and stores
      // the result in _options.
      return await FetchAsync(result);
    }

    /// <summary>
    /// Retrieve current filtering options from the database.
    /// </summary>
    public FilteringOptions RetrieveOptions()
    {
      if (_options != null)
        return _options;

      using var context = _factory.CreateDbContext();

      var result = context.DRARAVANSettings.Where(p => p.StationName == Station &&
                                                  p.ValueSetting1 == 1 &&
                                                  (p.SettingName == Operator ||
                                                   p.SettingName == TenantsEnabled ||
                                                   p.SettingName == TenantsFiltering ||
                                                   p.SettingName == ExplicitTenantFiltering))
                          .AsNoTracking()
                          .ToArray();

      return Fetch(result);
    }

    /// <summary>
    /// Get the set of permitted items.
    /// </summary>
    /// <param name="options">Optional, this is used to determine what type of filtering records are returned.</param>
    public FilteredItem[] AllowedItems(FilteringOptions options = null)
    {
      if (_filteredItems != null)
        return _filteredItems;

      using var context = _factory.CreateDbContext();
      
      // The options argument only matters on the first call, because once _filteredItems is set it
      // is ignored. If no options are passed and neither RetrieveOptions method has run yet,
      // options ?? _options is null when AllowedItemsQuery reads it, so options must be loaded
      // first.
      _filteredItems = AllowedItemsQuery(context, options ?? _options).ToArray();

      return _filteredItems;
    }

    /// <summary>
    /// Get the set of permitted items.
    /// </summary>
    /// <param name="options">Optional, this is used to determine what type of filtering records are returned.</param>
    public async Task<FilteredItem[]> AllowedItemsAsync(FilteringOptions options = null)
    {
      if (_filteredItems != null)
        return _filteredItems;

      await using var context = await _factory.CreateDbContextAsync();

      var query = AllowedItemsQuery(context, options ?? _options);
      // Some branches of AllowedItemsQuery return an in-memory empty array wrapped with
      // AsQueryable, which does not implement IAsyncEnumerable. EF Core's ToArrayAsync rejects
      // such a source, so those results are read synchronously while database queries are awaited.
      _filteredItems = query is System.Collections.Generic.IAsyncEnumerable<FilteredItem> ? await query.ToArrayAsync() : query.ToArray();

      return _filteredItems;
    }

    /// <summary>
    /// Async counterpart of Tenants, sharing the same _tenants cache.
    /// </summary>
    public async Task<int[]> TenantsAsync()
    {
      if (_tenants != null)
        return _tenants;

      var options = await RetrieveOptionsAsync();

      // This empty result is not stored in _tenants, so each call with segregation off checks the
      // cached options again.
      if (!options.TenantsEnabled)
        return Array.Empty<int>();

      await using var context = await _factory.CreateDbContextAsync();

      // Returns the tenant IDs linked to the rights store's current profile name, keeping any
      // duplicates the table holds.
      _tenants = await context.DRARAVANOperatorTenants.AsNoTracking()
                      .Where(p => p.OperatorProfileName == _rightsStore.ProfileName)
                      .Select(p => p.OperatorTenant)
                      .ToArrayAsync();

      return _tenants;
    }

    public int[] Tenants()
    {
      if (_tenants != null)
        return _tenants;

      var options = RetrieveOptions();

      if (!options.TenantsEnabled)
        return Array.Empty<int>();

      using var context = _factory.CreateDbContext();

      _tenants = context.DRARAVANOperatorTenants.AsNoTracking()
                      .Where(p => p.OperatorProfileName == _rightsStore.ProfileName)
                      .Select(p => p.OperatorTenant)
                      .ToArray();

      return _tenants;
    }

    private FilteringOptions Fetch(System.Collections.Generic.IEnumerable<DRARAVANSetting> result)
    {
      // Grouping by name gives one entry per distinct setting name, with only the flag for that
      // name true, and the config.Any calls below set each option when any group had that name.
      // For example, rows for Use Operator SSP Lists and Uses Segregation give Operator and
      // TenantsEnabled true and the other two false.
      var config = result.GroupBy(p => p.SettingName)
                         .Select(p => new
                         {
                           Operator = p.Any(s => s.SettingName == Operator),
                           TenantsEnabled = p.Any(s => s.SettingName == TenantsEnabled),
                           TenantsFiltering = p.Any(s => s.SettingName == TenantsFiltering),
                           ExplicitTenantFiltering = p.Any(s => s.SettingName == ExplicitTenantFiltering)
                         })
                         .ToArray();

      using var context = _factory.CreateDbContext();

      // ExplicitOperatorFiltering does not come from a setting. It is true when the current
      // profile has at least one operator route whose route definition has the Explicit filter
      // type.
      var routes = context.DRARAVANOperatorRoutes.AsNoTracking()
                          .Join(context.RouteDefinitions, draravanOperatorRoute => draravanOperatorRoute.RouteID, routeDefinition => routeDefinition.RouteID, (draravanOperatorRoute, routeDefinition) => new { draravanOperatorRoute, routeDefinition })
                          .Where(s => s.draravanOperatorRoute.OperatorProfileName == _rightsStore.ProfileName && s.routeDefinition.FilterType == (int)RouteFilterType.Explicit)
                          .Select(s => s.draravanOperatorRoute.RouteID)
                          .Any();

      // This overwrites the cache, so it is the value later calls see, and the one AllowedItems
      // uses when called without arguments.
      _options = new FilteringOptions
      {
        Operator = config.Any(p => p.Operator),
        TenantsEnabled = config.Any(p => p.TenantsEnabled),
        TenantsFiltering = config.Any(p => p.TenantsFiltering),
        ExplicitTenantFiltering = config.Any(p => p.ExplicitTenantFiltering),
        ExplicitOperatorFiltering = routes
      };

      return _options;
    }

    private async Task<FilteringOptions> FetchAsync(System.Collections.Generic.IEnumerable<DRARAVANSetting> result)
    {
      // Same derivation as Fetch, so sync and async callers build identical options from the same
      // rows.
      var config = result.GroupBy(p => p.SettingName)
                         .Select(p => new
                         {
                           Operator = p.Any(s => s.SettingName == Operator),
                           TenantsEnabled = p.Any(s => s.SettingName == TenantsEnabled),
                           TenantsFiltering = p.Any(s => s.SettingName == TenantsFiltering),
                           ExplicitTenantFiltering = p.Any(s => s.SettingName == ExplicitTenantFiltering)
                         })
                         .ToArray();

      await using var context = await _factory.CreateDbContextAsync();

      var routes = await context.DRARAVANOperatorRoutes.AsNoTracking()
                                .Join(context.RouteDefinitions, draravanOperatorRoute => draravanOperatorRoute.RouteID, routeDefinition => routeDefinition.RouteID, (draravanOperatorRoute, routeDefinition) => new { draravanOperatorRoute, routeDefinition })
                                .Where(s => s.draravanOperatorRoute.OperatorProfileName == _rightsStore.ProfileName && s.routeDefinition.FilterType == (int)RouteFilterType.Explicit)
                                .Select(s => s.draravanOperatorRoute.RouteID)
                                .AnyAsync();

      _options = new FilteringOptions
      {
        Operator = config.Any(p => p.Operator),
        TenantsEnabled = config.Any(p => p.TenantsEnabled),
        TenantsFiltering = config.Any(p => p.TenantsFiltering),
        ExplicitTenantFiltering = config.Any(p => p.ExplicitTenantFiltering),
        ExplicitOperatorFiltering = routes
      };

      return _options;
    }

    /// <summary>
    /// Generate the appropriate query to retrieve a list of filtered items.
    /// </summary>
    private IQueryable<FilteredItem> AllowedItemsQuery(DraravanFusionModel context, FilteringOptions options)
    {
      // GLOBALDNA ExplicitDefinedOperatorFiltering
      if (options.ExplicitOperatorFiltering && options.Operator)
      {
        // The Or calls extend this starting predicate, so a definition matches if either condition
        // holds: it is an Explicit route assigned to this profile through the operator routes
        // table, or it is an Operator route owned by this profile.
        var predicate = PredicateBuilder.New<RouteDefinition>();

        // The cast back to ExpressionStarter keeps the variable's type so the next Or result can
        // be assigned to it.
        predicate = (ExpressionStarter<RouteDefinition>)predicate.Or(p => p.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == _rightsStore.ProfileName && t.RouteID == p.RouteID));
        predicate = (ExpressionStarter<RouteDefinition>)predicate.Or(p => options.Operator && p.FilterType == (int)RouteFilterType.Operator && p.OperatorProfileName == _rightsStore.ProfileName);

        // Matching definitions are joined to routing table rows on RouteID, rows without a
        // UniqueKey are dropped, and a null ObjectType becomes 0.
        return context.RouteDefinitions.AsNoTracking()
                      .Where(predicate)
                      .Join(context.RoutingTables.AsNoTracking(), definition => definition.RouteID, table => table.RouteID, (definition, table) => table)
                      .Where(p => p.UniqueKey != null)
                      .Select(p => new FilteredItem
                      {
                        UniqueKey = p.UniqueKey ?? Guid.Empty,
                        ObjectType = p.ObjectType ?? 0
                      });
      }

      // GLOBALDNA ExplicitDefinedFiltering
      if (options.ExplicitOperatorFiltering && options.Operator == false)
      {
        // Explicit routes without the operator setting: only Explicit definitions assigned to this
        // profile count, and operator-owned routes are ignored.
        return context.RouteDefinitions.AsNoTracking()
                      .Where(definition => definition.FilterType == (int)RouteFilterType.Explicit && context.DRARAVANOperatorRoutes.Any(t => t.OperatorProfileName == _rightsStore.ProfileName && t.RouteID == definition.RouteID))
                      .Join(context.RoutingTables.AsNoTracking(), definition => definition.RouteID, table => table.RouteID, (definition, table) => table)
                      .Where(p => p.UniqueKey != null)
                      .Select(p => new FilteredItem
                      {
                        UniqueKey = p.UniqueKey ?? Guid.Empty,
                        ObjectType = p.ObjectType ?? 0
                      });
      }

      // GLOBALDNA SSPFiltering
      if (options.ExplicitTenantFiltering)
        return Array.Empty<FilteredItem>().AsQueryable();

      // GLOBALDNA OperatorSSPFiltering
      if (options.Operator)
      {
        // Reached only when ExplicitOperatorFiltering is false and ExplicitTenantFiltering is
        // false, since the branches above return first. For example, with Operator and
        // ExplicitTenantFiltering both set and no explicit routes, the result is empty and this
        // query never runs.
        return context.RouteDefinitions.AsNoTracking()
                      .Where(definition => options.Operator && definition.FilterType == (int)RouteFilterType.Operator && definition.OperatorProfileName == _rightsStore.ProfileName)
                      .Join(context.RoutingTables.AsNoTracking(), definition => definition.RouteID, table => table.RouteID, (definition, table) => table)
                      .Where(p => p.UniqueKey != null)
                      .Select(p => new FilteredItem
                      {
                        UniqueKey = p.UniqueKey ?? Guid.Empty,
                        ObjectType = p.ObjectType ?? 0
                      });
      }

      // GLOBALDNA TenantFiltering
      if (options.TenantsEnabled && options.TenantsFiltering)
      {
        // A tenant route qualifies when its TenantID is one of the tenants linked to this profile.
        // This needs both TenantsEnabled and TenantsFiltering and is reached only when Operator,
        // ExplicitTenantFiltering and ExplicitOperatorFiltering are all false. UniqueKey.Value
        // relies on the null filter that comes before it.
        return context.RouteDefinitions.AsNoTracking()
                      .Where(definition => options.TenantsEnabled && options.TenantsFiltering && definition.FilterType == (int)RouteFilterType.Tenant && context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == _rightsStore.ProfileName && t.OperatorTenant == definition.TenantID))
                      .Join(context.RoutingTables.AsNoTracking(), definition => definition.RouteID, table => table.RouteID, (definition, table) => table)
                      .Where(p => p.UniqueKey != null)
                      .Select(p => new FilteredItem
                      {
                        UniqueKey = p.UniqueKey.Value,
                        ObjectType = p.ObjectType ?? 0
                      });
      }

      // Any other combination, such as TenantsEnabled without TenantsFiltering or no flags set at
      // all, yields no allowed items.
      return Array.Empty<FilteredItem>().AsQueryable();
    }
  }
}
