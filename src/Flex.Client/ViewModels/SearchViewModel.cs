/*
 * Drives cardholder search. Initialize loads search types, personnel groups, settings and, when
 * segregation is on, tenants from storage caching. Search runs a paged query against the personnel
 * endpoint inside a progress indicator task. The current type, group and tenant selections shape
 * every query, and changing the page index reruns the last criteria. Results are cleared at the
 * start of each run and set only on a successful response.
 */
using System.Runtime.CompilerServices;
using Flex.Client.Components.ProgressIndicator;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.CardholderSearch;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Shared.DataObjects;
using Flurl;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;

namespace Flex.Client.ViewModels
{
	public class SearchViewModel : ViewModelBase
	{
		private readonly HttpClient _httpClient;
		private readonly ILogger _logger;
		private readonly IStorageCaching _storage;
		private readonly IIndicatorService _indicatorService;
		/// <summary>
		/// One-based page number, which ActivePageIndex exposes zero-based.
		/// </summary>
		private int _activePageIndex = 1;
		private SearchModel? _results;

		public SearchViewModel(
			HttpClient httpClient,
			ILogger<SearchViewModel> logger,
			IStorageCaching storage,
			IIndicatorService indicatorService)
		{
			_httpClient = httpClient;
			_logger = logger;
			_storage = storage;
			_indicatorService = indicatorService;
		}

		public bool IsInitialized { get; private set; }

		public bool CardView { get; set; } = true;

		public IEnumerable<SearchType> SearchTypes { get; private set; } = Array.Empty<SearchType>();

		public SearchType? SelectedSearchType { get; set; }

		public SearchModel? Results
		{
			get => _results;
			set => SetValue(ref _results, value);
		}

		public IEnumerable<PersonnelGroup> PersonnelGroups { get; private set; } = Array.Empty<PersonnelGroup>();

		public IEnumerable<Tenant> SearchableTenants { get; private set; } = Array.Empty<Tenant>();

		public IEnumerable<Tenant> Tenants { get; private set; } = Array.Empty<Tenant>();

		public bool UsesSegregation { get; private set; }

		/// <summary>
		/// Setting 2 stores 3 and reads back 2, and ExecuteSearch then sends page=3. Each set
		/// reruns the stored Criteria as a non-new search, so the chosen page is kept.
		/// </summary>
		public int ActivePageIndex
		{
			get => (_activePageIndex - 1);
			set
			{
				_activePageIndex = value + 1;
				ExecuteSearch(Criteria!, false);
			}
		}

		public PersonnelGroup? SelectedPersonnelGroup { get; set; }

		public Tenant? SelectedTenant { get; set; }

		public string SortOrder { get; set; } = "Ascending";

		public string? Criteria { get; set; }

		public async Task Initialize(ITaskStatus task)
		{
			if (IsInitialized)
			{
				return;
			}

			/* initialization steps */
			const int initializationSteps = 3;
			// Adds three fixed steps to the task's maximum, plus one more when tenants are loaded.
			// Here only the tenant step advances the value.
			task.ProgressMax += initializationSteps;

			// get search types
			SearchTypes = await _storage.Retrieve<SearchType[]>();
			SelectedSearchType = SearchTypes.FirstOrDefault();

			// get default groups
			PersonnelGroups = await _storage.Retrieve<PersonnelGroup[]>();
			// Keeps a group that was already chosen before initialization.
			SelectedPersonnelGroup ??= PersonnelGroups.FirstOrDefault();

			// get segregation settings
			var settings = await _storage.Retrieve<Settings>();
			// A null flag counts as off.
			UsesSegregation = settings.Segregation.UsesSegregation == true;

			if (UsesSegregation)
			{
				// The first entry, with UniqueId 0, stands for all tenants. ExecuteSearch sends no
				// tenantId for ids of 0 or less.
				var tenants = new List<Tenant>
				{
					new() {Name = "All Tenants", UniqueId = 0}
				};

				task.ProgressMax += 1;

				// retrieve tenants
				var profileTenants = await _storage.Retrieve<Tenant[]>();
				if (profileTenants.Any())
				{
					// Tenants stays empty when the profile has none, while SearchableTenants still
					// holds the all-tenants entry.
					Tenants = profileTenants;
					tenants.AddRange(profileTenants);
				}

				task.ProgressValue += 1;

				// rehydrate
				SearchableTenants = tenants.ToArray();
				SelectedTenant = tenants.FirstOrDefault();
			}

			IsInitialized = true;
		}

		public Task Search(string search)
		{
			Criteria = search;

			return ExecuteSearch(search, true);
		}

		private Task ExecuteSearch(string search, bool isNew)
		{
			// Runs the search as an indicator task labelled cardholder-search with the text
			// "Searching...".
			return _indicatorService.StartTaskAsync(async task =>
			{
				IsBusy = true;
				try
				{
					Results = null;
					if (isNew)
					{
						// A new search restarts at page 1, so page=1 is sent.
						_activePageIndex = 1;
					}
					
					// SelectedSearchType must be set, which Initialize does when any search types
					// exist. A null search value drops that parameter.
					var url = "/ui/personnel"
						.SetQueryParams(new { field = SelectedSearchType!.Token, search, page = ActivePageIndex + 1 }, NullValueHandling.Remove);
					// No group, or an empty group key, means no group filter, so no groupId is sent.
					if (SelectedPersonnelGroup is not null && SelectedPersonnelGroup.UniqueKey != Guid.Empty)
					{
						// Flurl changes the Url object in place, so the result does not need to be
						// reassigned.
						url.SetQueryParam("groupId", SelectedPersonnelGroup!.UniqueKey, NullValueHandling.Remove);
					}

					if (SelectedTenant is not null && SelectedTenant.UniqueId > 0)
					{
						url.SetQueryParam("tenantId", SelectedTenant.UniqueId, NullValueHandling.Remove);
					}

					var response = await _httpClient.GetJsendAsync(url);
					if (response.IsSuccess())
					{
						Results = response.Deserialize<SearchModel>();
					}
				}
				finally
				{
					IsBusy = false;
				}

			}, "cardholder-search", "Searching...", null);
		}

	}
}
