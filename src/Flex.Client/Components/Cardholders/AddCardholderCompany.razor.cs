/*
 * Creates a company from a modal form and runs a paged personnel search beside it. Save validates
 * the form locally, posts it, and on success drops the cached company array and navigates to the
 * new company's page; server-side validation failures are shown on the form instead. The search
 * field, text and page can be seeded from the current URL's query string when the component
 * initializes. The one-based `_activePageIndex` backs the zero-based `ActivePageIndex`, and
 * setting that property starts a new search. `CardholdersToUpdate` is a local list that is filled
 * and emptied one entry at a time.
 */
using Blazored.FluentValidation;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.CardholderSearch;
using Cardholder = Flex.Client.DataObjects.CardholderSearch.Cardholder;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using CurrieTechnologies.Razor.SweetAlert2;
using BlazorStrap;
using Flex.Client.Components.Shared;
using Flex.Client.Components.Framework;
using DevExpress.Blazor;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public partial class AddCardholderCompany: LoadableComponent
{
    [Inject] private NavigationManager NavigationManager { get; set; }
   
    [Inject] private IStorageCaching Storage { get; set; }
    [Inject] private IAlertMixins Mixins { get; set; }
    [Inject] private ILogger<AddCardholderCompany> Logger { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }

    private Flex.Client.DataObjects.CardholderDetails.Company data = new();
    private List<Cardholder> CardholdersToUpdate { get; set; }
    private string SortOrder = "Ascending";

    private IEnumerable<SearchType> SearchTypes = Array.Empty<SearchType>();

    private BSModal Modal;
    private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";
    private string SearchCriteria;
    private SearchType SelectedSearchType;
    private SearchModel? SearchResults;
    private FormlessEditContext editContext;
    ServerSideValidator serverSideValidator;
  
    async Task Save()
    {
        // Local validation runs first, so an invalid form never reaches the server and the loading
        // state is never started.
        if (!editContext.Validate())
        {
           Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
            return;
        }
        LoadState.LoadingStarted();

        var response = await HttpClient.PostJSendAsync("/api/v2/company", data);
        if (response.IsSuccess())
        {
            // Removing the cached `Company[]` means a later `Retrieve` of that type cannot return
            // a list that lacks the new company.
            await Storage.Remove<Flex.Client.DataObjects.CardholderDetails.Company[]>();
            // The server's copy replaces the form data because it carries the `UniqueId` used in
            // the navigation path.
            data = response.Deserialize<Flex.Client.DataObjects.CardholderDetails.Company>();
            NavigationManager.NavigateTo($"/cardholder/company/{data.UniqueId}");
            Mixins.DisplayToast("Company added successfully");
            
        }
        else if (response.HasFailedValidation())
        {
            serverSideValidator.DisplayErrors(response);
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
        }
        else if (response.HasError())
        {
            Mixins.DisplayError(response);
        }
        // Reached after every response branch, including one that matches none of them, so the
        // loading indicator is always cleared once it has started.
        LoadState.LoadingFinished();
    }
    private void RemoveFromList(Guid? uniqueKey)
    {
        if (!uniqueKey.HasValue)
        {
            return;
        }
        // `First` throws if no cardholder has this key, so the key must come from an entry already
        // in the list.
        var cardholder = CardholdersToUpdate.First(p => p.UniqueKey == uniqueKey);

        CardholdersToUpdate.Remove(cardholder);
    }
    private void AddToList(Cardholder item)
    {
        // There is no duplicate check, so adding the same cardholder twice stores it twice.
        CardholdersToUpdate.Add(item);
    }
    public async Task Show()
    {
        LoadState.LoadingStarted();
        Modal.Show();
        // A fresh object clears anything typed the last time the modal was open.
        data = new Flex.Client.DataObjects.CardholderDetails.Company();

         SearchTypes = await Storage.Retrieve<SearchType[]>();
         SelectedSearchType = SearchTypes.FirstOrDefault();

        LoadState.LoadingFinished();
    }

    // Search
    


    private Task OnSearch(string search)
    {
        SearchCriteria = search;
        return ExecuteSearch(search, true);
    }
    private async Task ExecuteSearch(string search, bool isNew)
    {
        if (isNew)
        {
            // A new search returns to the first page. A page change passes false so that the page
            // already chosen is kept.
            _activePageIndex = 1;
        }

        // `ActivePageIndex + 1` equals `_activePageIndex`, so the query carries the one-based
        // page. For example, `_activePageIndex` 1 gives `page=1`.
        var url = "/ui/personnel"
            .SetQueryParam("field", SelectedSearchType.Token)
            .SetQueryParam("search", search)
            .SetQueryParam("page", ActivePageIndex + 1)
            .SetQueryParam("companyId", -1);

        var response = await HttpClient.GetJsendAsync(url);
        if (response.IsSuccess())
        {
            SearchResults = response.Deserialize<SearchModel>();
            StateHasChanged();
        }
        else
        {
            Mixins.DisplayToast("Oops...", "Something went wrong!", SweetAlertIcon.Error);
        }
    }

    private int _activePageIndex = 1;
    private int ActivePageIndex
    {
        // This is the zero-based view of the one-based backing field. A backing value of 3 reads
        // as 2.
        get => _activePageIndex - 1;
        set
        {
            // Setting 2 stores 3 and then searches with the last criteria, which requests page 3.
            _activePageIndex = value + 1;
            ExecuteSearch(SearchCriteria, false);
        }
    }

    private void PopulateFields(string location)
    {
        // `new Uri` needs an absolute address. `NavigationManager.Uri` supplies one.
        var newValues = QueryHelpers.ParseQuery(new Uri(location).Query);
        if (newValues.TryGetValue("field", out StringValues fieldValue))
        {
            // An unknown field token is ignored, and the default search type chosen in
            // `OnInitializedAsync` stays selected.
            var searchType = SearchTypes.FirstOrDefault(p => p.Token == fieldValue);
            if (searchType is not null)
            {
                SelectedSearchType = searchType;
            }
        }
        if (newValues.TryGetValue("search", out StringValues search))
        {
            SearchCriteria = search;
        }
        if (newValues.TryGetValue("page", out StringValues page))
        {
            if (int.TryParse(page, out int p))
            {
                // The URL page is stored as it stands, one-based. A value that is not a number
                // leaves the page unchanged.
                _activePageIndex = p;
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        SearchTypes = await Storage.Retrieve<SearchType[]>();
        SelectedSearchType = SearchTypes.FirstOrDefault();
        // The list is created here, before any add or remove can run.
        CardholdersToUpdate = new();
        PopulateFields(NavigationManager.Uri);
        if (!string.IsNullOrEmpty(SearchCriteria))
        {
            // The search passes false so the page taken from the URL is not reset to 1.
            await ExecuteSearch(SearchCriteria, false);
        }
    }
   
}
