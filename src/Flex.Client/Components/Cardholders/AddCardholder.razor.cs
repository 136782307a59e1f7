/*
 * Creates a cardholder from a modal form. Show resets the model and loads the group and lookup
 * lists from storage, then opens the modal. ShowEntryModal and EntryChanged let the user edit a
 * Department, Location, Site or Title list and pick a value from it. Save posts the cardholder and
 * only then adds it to each chosen group, since the group calls need the key the server returns.
 * It ends by navigating to the new cardholder's page.
 */
#nullable enable
using Flex.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.Services.Abstractions;
using Flex.Shared.DataObjects;
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Responses;
using Flex.Client;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Privileges;
using System;
using static Flex.Client.DataObjects.Responses.JSendResponse;

namespace Flex.Client.Components.Cardholders;
[Authorize]
public partial class AddCardholder: LoadableComponent
{
    [Parameter] public bool UsesSegregation { get; set; }
    [Parameter] public IEnumerable<Flex.Client.DataObjects.CardholderDetails.Tenant> Tenants { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] IStorageCaching Storage { get; set; }
    [Inject] IAlertMixins Mixins { get; set; }
    [Inject] ILogger<AddCardholder> Logger { get; set; }
    [Inject] HttpClient HttpClient { get; set; }
    /// <summary>
    /// The model bound to the form. Show replaces it with a fresh one, and a successful Save
    /// replaces it with the server's copy.
    /// </summary>
    Cardholder data = new();
    private EditDraravanEntries EditEntriesModal;
    private BSModal Modal;

    //Empty Column Classes For Card Portion Of Modal
    const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";

    /// <summary>
    /// Groups picked in the form. They are only sent after the cardholder itself has been created.
    /// </summary>
    private IEnumerable<PersonnelGroup> personnelGroupsToAdd = new List<PersonnelGroup>();
    private FormlessEditContext? editContext;
    private ServerSideValidator? serverSideValidator;
    private SiteEntry[] siteList;
    private TitleEntry[] titleList;
    private LocationEntry[] locationList;
    private DepartmentEntry[] departmentList;
    private IEnumerable<PersonnelGroup> _personnelGroups;

    /// <summary>
    /// Save Method
    /// POST method for adding a new cardholder
    /// </summary>
    /// <returns></returns>
    private async Task Save()
    {
        // An invalid form stops here, before LoadingStarted, so no loading state is left open on
        // this path.
        if (!editContext.Validate()) //Validate
        {
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Warning);
            return;
        }
        LoadState.LoadingStarted();

        JSendResponse r = await HttpClient.PostJSendAsync("/api/v2/cardholder", data);

        if (r.IsSuccess()) //Success
        {
            // The server's copy replaces the local model so that UniqueKey is filled in for the
            // group requests and the redirect.
            data = r.Deserialize<Cardholder>();
            // Starts as the success response only so the variable is assigned. It is shown only
            // when a group call fails, and then it holds the last failed response, so several
            // failures show one error.
            JSendResponse groupFailure = r;
            bool groupsFailed = false;
            //Iterate Through Cardholder Groups
            foreach (PersonnelGroup g in personnelGroupsToAdd)
            {
                // Each group gets its own request with a one-element key array, sent only after
                // the cardholder exists because the new UniqueKey comes from the server response.
                // A failed membership is remembered and reported instead of the success toast.
                r = await HttpClient.PostJSendAsync($"/api/v2/cardholder/group/{g.UniqueKey}/members", new Guid?[] { data.UniqueKey });
                if (!r.IsSuccess())
                {
                    groupFailure = r;
                    groupsFailed = true;
                }
            }
            if (groupsFailed)
            {
                Mixins.DisplayError(groupFailure);
            }
            else
            {
                Mixins.DisplayToast("Cardholder added successfully", null, CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Success);
            }
            // Groups that failed still lead to the cardholder page, because the cardholder already
            // exists.
            editContext = null;
            NavigationManager.NavigateTo("/cardholder/" + data.UniqueKey.Value.ToShortGuid(), false, false);
        }
        else if (r.HasFailedValidation()) //Handle validation errors
        {
            // Server-side field errors are attached to the form so they appear beside the inputs,
            // not only in the toast.
            serverSideValidator.DisplayErrors(r);
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Warning);
        }
        else
        {
            Mixins.DisplayError(r);
        }

        // Reached after every POST outcome, whether it succeeded, failed validation or failed
        // otherwise.
        LoadState.LoadingFinished();
    }

    /// <summary>
    /// Handles edits from the entries modal. It rebuilds the local list for the edited category
    /// from the returned values, so the options reflect the edits. It also sets the matching
    /// cardholder field to the value chosen in the modal.
    /// </summary>
    private async Task EntryChanged(EditDraravanEntries.EventArgs args)
    {
        switch(args.Category)
        {
            case DraravanEntryCategory.Department:
                departmentList = args.Values.Select(p => new DepartmentEntry
                {
                    Key = p.Key,
                    Order = p.Order,
                    Value = p.Value
                }).ToArray();
                data.Department = args.Value;
                break;
            case DraravanEntryCategory.Location:
                locationList = args.Values.Select(p => new LocationEntry
                {
                    Key = p.Key,
                    Order = p.Order,
                    Value = p.Value
                }).ToArray();
                data.Location = args.Value;
                break;
            case DraravanEntryCategory.Site:
                siteList = args.Values.Select(p => new SiteEntry
                {
                    Key = p.Key,
                    Order = p.Order,
                    Value = p.Value
                }).ToArray();
                data.Site = args.Value;
                break;
            case DraravanEntryCategory.Title:
                titleList = args.Values.Select(p => new TitleEntry
                {
                    Key = p.Key,
                    Order = p.Order,
                    Value = p.Value
                }).ToArray();
                data.Title = args.Value;
                break;
            default:
                break;
        }
        // Triggers a re-render through InvokeAsync. An unknown category changes no list but still
        // re-renders.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Must run before ShowEntryModal, because it fills the four lookup lists that ShowEntryModal
    /// reads.
    /// </summary>
    public async Task Show()
    {
        // Clears the groups picked last time, so reopening the modal starts empty.
        personnelGroupsToAdd = new List<PersonnelGroup>();
        data = Cardholder.Create(); //Create model
        _personnelGroups = await Storage.Retrieve<PersonnelGroup[]>(false);
        //Refresh Entries
        departmentList = await Storage.Retrieve<DepartmentEntry[]>(false);
        locationList = await Storage.Retrieve<LocationEntry[]>(false);
        siteList = await Storage.Retrieve<SiteEntry[]>(false);
        titleList = await Storage.Retrieve<TitleEntry[]>(false);
        // The modal opens only after every list has been loaded.
        Modal.Show(); //Display modal
    }

    /// <summary>
    /// Opens the entries modal for one category. An unknown category sets Category but opens
    /// nothing.
    /// </summary>
    public async Task ShowEntryModal(DraravanEntryCategory category, bool adding)
    {
        // Category is set before Show so that the later change event reports which list to
        // rebuild.
        EditEntriesModal.Category = category;
        switch(category)
        {
            case DraravanEntryCategory.Department:
                // The list is copied with ToList, so edits in the modal leave departmentList
                // unchanged until EntryChanged replaces it. OfType keeps only the elements that
                // are DraravanEntry instances.
                EditEntriesModal.Show(departmentList.OfType<DraravanEntry>().ToList(), adding);
                break;
            case DraravanEntryCategory.Location:
                EditEntriesModal.Show(locationList.OfType<DraravanEntry>().ToList(), adding);
                break;
            case DraravanEntryCategory.Site:
                EditEntriesModal.Show(siteList.OfType<DraravanEntry>().ToList(), adding);
                break;
            case DraravanEntryCategory.Title:
                EditEntriesModal.Show(titleList.OfType<DraravanEntry>().ToList(), adding);
                break;
            default:
                break;
        }
    }
}
