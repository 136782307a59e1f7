/*
 * Drives a modal that creates a personnel group, with optional members and default access level
 * groups. Show must run first: it opens the modal, gives the draft group a fresh key and loads
 * search types and access level groups from storage. Cardholders found through a paged personnel
 * search are ticked into a set of ids. Save posts the group, then the ticked members, then the
 * chosen access level groups, and navigates to the new group's page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using BlazorStrap;
using Flurl;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Shared.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.CardholderSearch;
using Cardholder = Flex.Client.DataObjects.CardholderSearch.Cardholder;

namespace Flex.Client.Components.Cardholders
{
	[Authorize]
	public partial class AddCardholderGroup : LoadableComponent
	{
		private BSModal _model;
		private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";
		private string _searchCriteria;
		private SearchType _selectedSearchType;
		private SearchModel _searchResults;
		private PersonnelGroup _selectedPersonnelGroup;
		private IEnumerable<AccessLevelGroup> _accessLevelGroupsToAdd = Enumerable.Empty<AccessLevelGroup>();
		private AccessLevelGroup[] _accessLevelGroups;
		private IEnumerable<AccessLevelGroup> _filteredAccessLevelGroups;
		private string _sortOrder = "Ascending";
		private IEnumerable<SearchType> _searchTypes = Array.Empty<SearchType>();
		private int _activePageIndex = 1;

		private PersonnelGroup _data = new PersonnelGroup();
		/// <summary>
		/// Ids of ticked cardholders. A set, so ticking the same cardholder twice keeps one entry.
		/// </summary>
		private HashSet<Guid> _personnelToAdd = new HashSet<Guid>();

		[Inject] private NavigationManager NavigationManager { get; set; }
		[Inject] private IAlertMixins Mixins { get; set; }
		[Inject] private IStorageCaching Storage { get; set; }
		[Inject] private ILogger<AddCardholderGroup> Logger { get; set; }
		[Inject] private HttpClient HttpClient { get; set; }

		[Parameter] public IEnumerable<PersonnelGroup> Groups { get; set; }
		[Parameter] public bool UsesSegregation { get; set; }
		[Parameter] public IEnumerable<Tenant> Tenants { get; set; }

		private async Task Save()
		{
			LoadState.LoadingStarted();
			var response = await HttpClient.PostJSendAsync("/api/v2/cardholder/group", _data);

			if (response.IsSuccess())
			{
				// Drops the cached group list so that it is read again with the new group.
				await Storage.Remove<PersonnelGroup[]>();
				// The group returned by the server replaces the draft, and its UniqueKey builds
				// the member and access level group URLs below.
				_data = response.Deserialize<PersonnelGroup>();

				if(_personnelToAdd.Any())
				{
					response = await HttpClient.PostJSendAsync($"/api/v2/cardholder/group/{_data.UniqueKey}/members", _personnelToAdd.ToArray());

				}

				// The selection may be bound to null, which counts as no access level groups.
				var idsToAdd = (_accessLevelGroupsToAdd ?? Enumerable.Empty<AccessLevelGroup>()).Select(p => p.UniqueKey);
				if(idsToAdd.Any())
				{
					response = await HttpClient.PostJSendAsync($"/api/v2/cardholder/group/{_data.UniqueKey}/defaultaccesslevelgroups", idsToAdd);
				}

				// Navigation happens once the group itself is created, whatever the later two
				// responses hold.
				NavigationManager.NavigateTo($"/cardholder/group/{_data.UniqueKey.ToShortGuid()}");
			}
			else
			{
				Mixins.DisplayError(response);
			}
			LoadState.LoadingFinished();
		}

		public async Task Show()
		{
			LoadState.LoadingStarted();
			_model.Show();
			_personnelToAdd = new HashSet<Guid>();
			// The key is made here, so each Show starts a distinct draft group.
			_data = new PersonnelGroup{UniqueKey=Guid.NewGuid()};
			_searchTypes = await Storage.Retrieve<SearchType[]>();
			_selectedSearchType = _searchTypes.FirstOrDefault();
			_selectedPersonnelGroup = Groups.FirstOrDefault();
			_accessLevelGroups = await Storage.Retrieve<AccessLevelGroup[]>();
			// Only groups with CanAssign set to true are offered, and the text filter below keeps
			// that rule.
			_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true);
			LoadState.LoadingFinished();
		}

		private void Update(Cardholder data, bool value)
		{
			if(value)
			{
				// The null-forgiving operator assumes every listed cardholder has a key.
				_personnelToAdd.Add(data.UniqueKey!.Value);
			}
			else
			{
				_personnelToAdd.Remove(data.UniqueKey!.Value);
			}
		}

		private Task OnSearch(string search)
		{
			// Keeping the criteria lets page changes repeat the same search.
			_searchCriteria = search;
			return ExecuteSearch(search, true);
		}

		private async Task ExecuteSearch(string search, bool isNew)
		{
			if(isNew)
			{
				_activePageIndex = 1;
			}

			// The stored page is one-based, so ActivePageIndex + 1 sends it unchanged: stored 1
			// asks for page 1.
			var url = $"/ui/personnel".SetQueryParams(new
			{
				field = _selectedSearchType.Token,
				search,
				page = ActivePageIndex + 1,
			});

			if (_selectedPersonnelGroup is not null && _selectedPersonnelGroup.UniqueKey != Guid.Empty)
			{
				// Adds to the same Url object built above. No group, or a group whose key is
				// Guid.Empty, means no group filter.
				url.SetQueryParam("groupId", _selectedPersonnelGroup.UniqueKey, NullValueHandling.Remove);
			}

			// Tenant filtering applies only with segregation on and a tenant chosen on the draft
			// group.
			if (UsesSegregation)
			{
				if(_data.TenantId.HasValue)
				{
					url.SetQueryParam("tenantId", _data.TenantId, NullValueHandling.Remove);
				}
			}

			var response = await HttpClient.GetJsendAsync(url);
			if (response.IsSuccess())
			{
				_searchResults = response.Deserialize<SearchModel>();
				// InvokeAsync marshals the re-render, since this also runs from the page setter's
				// unawaited call.
				await InvokeAsync(StateHasChanged);
			}
		}

		/// <summary>
		/// Zero-based view of the one-based _activePageIndex, as the pager expects. Setting it runs
		/// a new search without awaiting it. For example, pager index 2 stores 3, and the request
		/// then asks for page 3.
		/// </summary>
		private int ActivePageIndex
		{
			get => _activePageIndex - 1;
			set
			{
				_activePageIndex = value + 1;
				// The search is not awaited, so the setter returns before results arrive.
				_ = ExecuteSearch(_searchCriteria, false);
			}
		}

		#region Access Level Groups
		private string Filter = string.Empty;

		/// <summary>
		/// Empty text restores all assignable groups. Other text matches name or description
		/// ignoring case: "door" keeps a group named "Front Door".
		/// </summary>
		public void OnTextChanged(string text)
		{
			Filter = text;
			if(string.IsNullOrEmpty(text))
			{
				_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true);
			}
			else
			{
				_filteredAccessLevelGroups = _accessLevelGroups.Where(p => p.CanAssign == true && (p.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || p.Description.Contains(text, StringComparison.OrdinalIgnoreCase)));
			}
			_ = InvokeAsync(StateHasChanged); 
		}
		#endregion
	}
}
