/*
 * Shows one company record and lets the user edit, save or delete it, alongside a paged search of
 * the personnel that belong to that company. Initialization loads the cached search types, selects
 * the first one, then fetches the company by the route Id. Edit mode turns on change tracking on
 * the data object, and cancelling rolls the object back. Saving PUTs the object and replaces it
 * with the server's copy. Pager changes go through ActivePageIndex, whose setter repeats the
 * search with the stored criteria.
 */
using Blazored.FluentValidation;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.ChangeTracking;
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.CardholderSearch;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Flurl;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Flex.Client.Pages.CardHolders;

[Authorize]
[Route("/cardholder/company/{Id}")]
[Layout(typeof(MainLayout))]
public partial class Company : LoadableComponent
{
    #region Constructor Injected

    [Inject]
    private NavigationManager    NavigationManager { get; set; }

    [Inject]
    private IAlertMixins         Mixins            { get; set; }

    [Inject]
    private IStorageCaching      Storage           { get; set; }

    [Inject]
    private ILogger<Company>     Logger            { get; set; }

    [Inject]
    private HttpClient           HttpClient        { get; set; }

    #endregion

    #region Private Fields

    /// <summary>
    /// Fully qualified because the page class is itself named Company, so the short name would
    /// resolve to this component. It stays a fresh empty instance if Load fails.
    /// </summary>
    private Flex.Client.DataObjects.CardholderDetails.Company         _data          = new ();

    /// <summary>
    /// Filled from storage during initialization, and _selectedSearchType takes its first element.
    /// </summary>
    private IEnumerable<SearchType>           _searchTypes   = Array.Empty<SearchType>();
    /// <summary>
    /// Guards EnableEditMode and CancelEditMode so each acts only on a real transition.
    /// </summary>
    private bool                              _editMode;
    private bool                              _deleting;
    private bool                              _saving;
    /// <summary>
    /// The criteria the ActivePageIndex setter re-sends whenever the page changes.
    /// </summary>
    private string                            _searchCriteria;
    private SearchType                        _selectedSearchType;
    private SearchModel                       _searchResults;
    /// <summary>
    /// Save and CancelEditMode call into these without null checks, so both must be set before
    /// either method runs.
    /// </summary>
    private FormlessEditContext               _editContext;
    private ServerSideValidator               _serverSideValidator;

    #endregion

    #region "Route Parameters"

    [Parameter]
    public string Id { get; set; }

    #endregion

    #region "Protected Properties"

    /// <summary>
    /// Used by the Pager to create sequential data correctly
    /// </summary>
    private int _activePageIndex = 1;

    /// <summary>
    /// The actual index - since the pager be default is 1 based....
    /// </summary>
    private int ActivePageIndex
    {
        // Converts the stored one-based value to zero-based. For example, the initial 1 reads as
        // 0, and ExecuteSearch then sends page=0+1=1. Setting 2 stores 3, reads back as 2 and
        // requests page=3.
        get => _activePageIndex - 1; 
        set {
            // Offset is saved because for an unknown reason we cannot use the pages unadjusted-setting. If the pager is set to zero, it wont set the pager until it's pressed manually - but if set to a 1... it works??.
            _activePageIndex = value + 1;
            // Every page change fires a new search with the current criteria; the task is not
            // awaited, so ExecuteSearch re-renders once the results arrive; failures are not
            // observed here.
            ExecuteSearch(_searchCriteria, false);
        }
    }

    #endregion

    #region Overrides / Lifecycle Events

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The loading indicator spans both the search-type retrieval and the company fetch.
        LoadState.LoadingStarted();

        _searchTypes = await Storage.Retrieve<SearchType[]>();
        _selectedSearchType = _searchTypes.FirstOrDefault();

        
        await Load();

        LoadState.LoadingFinished();
    }

    #endregion

    #region Private Methods

    private async Task Load()
    {
        // Uses the route Id; on failure _data is left unchanged and the error is shown.
        var response = await HttpClient.GetJsendAsync($"/api/v2/company/{Id}");

        if (response.IsSuccess())
        {
            _data = response.Deserialize<DataObjects.CardholderDetails.Company>();
        }
        else
        {
            Mixins.DisplayError(response);
        }
    }

    private void EnableEditMode()
    {
        if (_editMode)
        {
            return;
        }

        // Tracking is enabled before BeginEdit so the later CancelEdit in CancelEditMode has an
        // edit to roll back.
        _data.Track = true;
        _data.BeginEdit();

        _editMode = true;
    }

    private void CancelEditMode()
    {
        if (!_editMode)
        {
            return;
        }

        _editMode    = false;
        // Clears the form's modified flags before the data object is restored and tracking is
        // switched off.
        _editContext.MarkAsUnmodified();

        _data.CancelEdit();
        _data.Track = false;
    }

    private async Task Save()
    {
        // Ignores repeat calls while a PUT is in flight.
        if (_saving)
        {
            return;
        }

        // Client validation runs only when the object reports itself Modified; an unmodified
        // object is sent to the server without it.
        if (_data.EditState == EditState.Modified && !_editContext.Validate())
        {
            // Each validation message goes on its own line in the toast text.
            var errorMessages = string.Join("\r\n", _editContext.ValidationMessages);

            Mixins.DisplayToast("Oops...", $"Some data has been entered incorrectly\r\n{errorMessages}",
                                SweetAlertIcon.Warning);

            return;
        }

        _saving = true;
        LoadState.LoadingStarted();

        var response = await HttpClient.PutJSendAsync($"/api/v2/company/{_data.UniqueId}", _data);

        if (response.IsSuccess())
        {
            _data = response.Deserialize<DataObjects.CardholderDetails.Company>();
            // On success edit mode ends and the form shows the server's copy; on either failure
            // branch edit mode stays on so the user can correct the data.
            _editMode = false;
        }
        else if (response.HasFailedValidation())
        {
            // Hands the server's field errors to the validator so they appear beside the inputs.
            _serverSideValidator.DisplayErrors(response);

            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
        }
        else
        {
            Mixins.DisplayError(response);
        }

        _saving = false;
        LoadState.LoadingFinished();
    }

    private async Task OnSearch(string search)
    {
        // A new search restarts at page 1, then the page re-renders.
        await ExecuteSearch(search, true);
        await InvokeAsync(StateHasChanged);
    }

    private async Task ExecuteSearch(string search, bool isNew)
    {
        if (isNew)
        {
            _activePageIndex = 1;
        }

        // Sends the selected search type's Token, the criteria, the one-based page and this
        // company's UniqueId, restricting results to its personnel.
        var uri = Url.Parse("/ui/personnel")
                     .SetQueryParam("field", _selectedSearchType.Token)
                     .SetQueryParam("search", search)
                     .SetQueryParam("page", ActivePageIndex + 1)
                     .SetQueryParam("companyId", _data.UniqueId);

        var response = await HttpClient.GetJsendAsync(uri);

        // Only a successful response replaces _searchResults; a failed search leaves the previous
        // results on screen with no message.
        if (response.IsSuccess())
        {
            _searchResults = response.Deserialize<SearchModel>();
            await InvokeAsync(StateHasChanged);
        }
    }

    private async   Task Delete()
    {
        var result = await Mixins.Service.FireAsync(new SweetAlertOptions
                                                    {
                                                        Title                  = "Are you sure?",
                                                        Text                   = "Do you wish to remove this company record?",
                                                        Icon                   = SweetAlertIcon.Warning,
                                                        ShowCancelButton       = true,
                                                        ConfirmButtonText      = "<i class='fas fa-trash-alt'></i> Yes, remove it!",
                                                        ConfirmButtonAriaLabel = "Trash can, yes, remove it!",
                                                        CancelButtonText       = "No, keep it"
                                                    });

        // Any result other than the string "true", such as cancel or dismissal, leaves the record
        // untouched.
        if (result.Value != "true")
        {
            return;
        }

        LoadState.LoadingStarted();

        try
        {
            _deleting = true;

            var response = await HttpClient.DeleteJSendAsync($"/api/v2/company/{_data.UniqueId}");

            if (response.IsSuccess())
            {
                // Drops a cached storage entry before the toast and the navigation back to the
                // companies list.
                await Storage.Remove<Company[]>();

                Mixins.DisplayToast("Company was removed successfully", null, SweetAlertIcon.Success);
                NavigationManager.NavigateTo("/cardholder/companies");
            }
            else
            {
                Mixins.DisplayError(response);
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged rather than shown, and the flags below are reset either way.
            Logger.LogError(e);
        }

        _deleting = false;
        LoadState.LoadingFinished();
    }

    #endregion
}
