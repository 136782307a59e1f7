/*
 * Works out which report items the current operator may see, from global settings rows and the
 * operator's profile name held by the rights store. Settings are read once and reduced to three
 * flags. AllowedItems combines these flags with route definitions joined to routing tables to
 * yield item keys and object types. Options, allowed items and a loaded tenant list are kept in
 * fields after the first load, so one instance keeps reflecting the settings and profile as they
 * were when first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Flex.Authorization;
using Flex.EntityFrameworkCore;

namespace Flex.Reports
{
	public class FilteringOptions
	{
		public bool Operator { get; set; }

		public bool TenantsEnabled { get; set; }

		public bool TenantsFiltering { get; set; }
	}

	public class FilteredItem
	{
		public Guid UniqueKey { get; set; }

		public int ObjectType { get; set; }
	}

	/// <summary>
	/// Provides access to the Filtering functionality of the DRARAVAN Fusion project via the repository Provider.
	/// Filtering is closely associated to Lists Explorer module which is a part of the cardholder Management module. 
	/// This function takes the logged Operator profile(Operator Role) and other filtering settings and determines the 
	/// filtered items.
	/// </summary>
	public class Filtering :IFiltering
	{
		/// <summary>
		/// Settings are looked up under this station and the three setting names below. A setting
		/// counts as on only when its ValueSetting1 is 1.
		/// </summary>
		const string Station = "GLOBALDNA";
		const string Operator = "Use Operator SSP Lists";
		const string TenantsEnabled = "Uses Segregation";
		const string TenantsFiltering = "Uses Segregation-SSP Lists";

		private readonly DraravanFusionModel _context;
		private readonly IOperatorRightsStore _rightsStore;
		
		/// <summary>
		/// Per-instance caches, null until first loaded. No call clears them.
		/// </summary>
		private FilteringOptions _options;
		private FilteredItem[] _filteredItems;
		private int[] _tenants;

		public Filtering(DraravanFusionModel context, IOperatorRightsStore rightsStore)
		{
			_context = context;
			_rightsStore = rightsStore;
		}

		public async Task<FilteringOptions> RetrieveOptionsAsync()
		{
			if (_options != null) {
				return _options;
			}

			// A setting row that is absent, or whose ValueSetting1 is not 1, leaves its flag
			// false.
			var result = await _context.DRARAVANSettings.Where(p => p.StationName == Station && p.ValueSetting1 == 1 && (p.SettingName == Operator || p.SettingName == TenantsEnabled || p.SettingName == TenantsFiltering)).ToListAsync();
			return Fetch(result);
		}

		public FilteringOptions RetrieveOptions()
		{
			if (_options != null) {
				return _options;
			}

			var result = _context.DRARAVANSettings.Where(p => p.StationName == Station && p.ValueSetting1 == 1 && (p.SettingName == Operator || p.SettingName == TenantsEnabled || p.SettingName == TenantsFiltering)).ToList();
			return Fetch(result);
		}

		/// <summary>
		/// The query runs on the first call only. Later calls return the same array even if routes
		/// change.
		/// </summary>
		public FilteredItem[] AllowedItems()
		{
			if (_filteredItems != null) {
				return _filteredItems;
			}

			_filteredItems = AllowedItemsQuery().ToArray();
			return _filteredItems;
		}

		public async Task<FilteredItem[]> AllowedItemsAsync()
		{
			if (_filteredItems != null) {
				return _filteredItems;
			}

			_filteredItems = await AllowedItemsQuery().ToArrayAsync();
			return _filteredItems;
		}

		public async Task<int[]> TenantsAsync()
		{
			if (_tenants != null) {
				return _tenants;
			}

			var options = await RetrieveOptionsAsync();
			// With segregation off, an empty array is returned without being stored, so later
			// calls re-check the cached options instead of the cached tenants.
			if (options.TenantsEnabled == false) {
				return Array.Empty<int>();
			}

			_tenants = await _context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == _rightsStore.ProfileName).Select(p => p.OperatorTenant).ToArrayAsync();
			return _tenants;
		}

		public int[] Tenants()
		{
			if (_tenants != null) {
				return _tenants;
			}

			var options = RetrieveOptions();
			if (options.TenantsEnabled == false) {
				return Array.Empty<int>();
			}

			_tenants = _context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == _rightsStore.ProfileName).Select(p => p.OperatorTenant).ToArray();
			return _tenants;
		}

		/// <summary>
		/// A flag is true if at least one active row carries its setting name, and duplicate rows
		/// for one name add nothing. Example: rows for "Use Operator SSP Lists" and "Uses
		/// Segregation" give Operator true, TenantsEnabled true and TenantsFiltering false.
		/// </summary>
		private FilteringOptions Fetch(IEnumerable<DRARAVANSetting> result)
		{
			var options = result.GroupBy(p => p.SettingName)
				.Select(p => new { Operator = p.Any(s => s.SettingName == Operator), TenantsEnabled = p.Any(s => s.SettingName == TenantsEnabled), TenantsFiltering = p.Any(s => s.SettingName == TenantsFiltering) })
				.ToArray();
			_options = new FilteringOptions {
				Operator = options.Any(p => p.Operator),
				TenantsEnabled = options.Any(p => p.TenantsEnabled),
				TenantsFiltering = options.Any(p => p.TenantsFiltering),
			};

			return _options;
		}

		/// <summary>
		/// Two kinds of route definition qualify. Type 1 routes owned by the operator's profile
		/// qualify when Operator is on. Type 2 routes whose TenantID is one of the operator's
		/// tenants qualify when both tenant flags are on. Matching routes are joined to routing
		/// table rows by RouteID, and each row yields its key and object type, with a missing type
		/// read as 0. Options are fetched synchronously even when called from AllowedItemsAsync.
		/// </summary>
		private IQueryable<FilteredItem> AllowedItemsQuery()
		{
			var options = RetrieveOptions();
			return _context.RouteDefinitions
				.Where(p => (options.Operator == true && p.FilterType == 1 && p.OperatorProfileName == _rightsStore.ProfileName) || (options.TenantsEnabled == true && options.TenantsFiltering == true && p.FilterType == 2 && _context.DRARAVANOperatorTenants.Any(t => t.OperatorProfileName == _rightsStore.ProfileName && t.OperatorTenant == p.TenantID)))
				.Join(_context.RoutingTables, p => p.RouteID, p => p.RouteID, (d, t) => t)
				.Select(p => new FilteredItem { UniqueKey = p.UniqueKey.Value, ObjectType = p.ObjectType ?? 0 });
		}
	}
}
