/*
 * Backs a Blazor card that shows one cardholder credential and lets the user edit, save or delete
 * it. Licence features read at initialisation decide which optional hardware sections appear.
 * EnableEditMode loads lookup lists from cached storage, starts change tracking on Data and resets
 * the pending access-group additions and removals. Save sends the credential first, then the
 * queued access-group removals and additions, then each elevator-flag child component, and passes
 * the updated group list to the parent through AccessLevelGroupsChanged. CancelEditMode rolls back
 * Data and the child components, and Delete asks for confirmation before calling the API and
 * raising OnDelete.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.API.DataObjects;
using Flex.ChangeTracking;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Validation;
using AccessLevelGroup = Flex.Client.DataObjects.Hardware.AccessLevelGroup;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Cardholders;

public partial class CredentialDetails
{
    [Inject]
    private Services.Abstractions.IStorageCaching Storage { get; set; } = default!;

    [Inject]
    private ILogger<CredentialDetails> Logger { get; set; } = default!;

    [Inject]
    private IAlertMixins Mixins { get; set; } = default!;

    [Inject]
    private HttpClient HttpClient { get; set; } = default!;

    private const int FlagsColumnSpan = 4;

    /// <summary>
    /// Save and CancelEditMode use these without a null check, so both must be set before either of
    /// those methods runs.
    /// </summary>
    private FormlessEditContext editContext = default!;
    private ServerSideValidator serverSideValidator = default!;

    /// <summary>
    /// editMode stops EnableEditMode and CancelEditMode from running twice, and saving stops a
    /// second Save from overlapping one that is still awaiting the API.
    /// </summary>
    private bool editMode;
    private bool saving;
    private bool deleting;
    private bool moreOptionsShowing;

    /// <summary>
    /// The full cached list is loaded when edit mode starts. The filtered view is deferred LINQ, so
    /// it is checked against AccessLevelGroups again each time it is enumerated.
    /// </summary>
    private AccessLevelGroup[]? availableAccessLevels;
    private IEnumerable<AccessLevelGroup>? _filteredAccessLevelGroups;

    private DataObjects.Privileges.UserInfo? userInfo;

    /// <summary>
    /// Set once from licence features in OnInitializedAsync; the first two also decide which lookup
    /// lists EnableEditMode fetches.
    /// </summary>
    private bool showAssaCardFormats;
    private bool showSchindlerMasterGroup;
    private bool showTkeElevatorFlags;
    private bool showOtisElevatorFlags;
    private bool showMitsubishiElevatorFlags;
    private bool showKoneElevatorFlags;

    /// <summary>
    /// Child component references; Save and CancelEditMode skip any that are null.
    /// </summary>
    private SchindlerElevatorFlags _schindlerElevatorFlagsModal;
    private TkeElevatorFlags _tkeElevatorFlagsModal;
    private OtisElevatorFlags _otisElevatorFlags;
    private MitsubishiElevatorFlags _mitsubishiElevatorFlags;
    private KoneElevatorFlags _koneElevatorFlags;

    [CascadingParameter]
    public Flex.Common.License.DRARAVANFusion License { get; set; } = default!;

    [CascadingParameter]
    public DataObjects.Settings.Settings Settings { get; set; } = default!;

    [Parameter] public DataObjects.CardholderDetails.Credential Data { get; set; } = default!;

    [Parameter] 
    public List<AccessLevelGroup> AccessLevelGroups { get; set; } = default!;
    
    [Parameter]  
    public EventCallback<List<AccessLevelGroup>> AccessLevelGroupsChanged { get; set; }

    [Parameter]
    public Flex.Shared.DataObjects.CredentialAccessLevelDetails AccessLevels { get; set; } = default!;

    [Parameter]
    public EventCallback<DataObjects.CardholderDetails.Credential> OnDelete { get; set; } = default!;
    /// <summary>
    /// Only an Active value of exactly true gives the normal border; any other value gives the
    /// danger border.
    /// </summary>
    protected string classname
    {
        get
        {
            return new BlazorComponentUtilities.CssBuilder("mb-4 border")
                .AddClass("border-tertiary", Data.Active == true)
                .AddClass("border-danger", Data.Active != true)
                .Build();
        }
    }

    /// <summary>
    /// Falls back to the first configured type when Data.CardType matches none, so the getter
    /// throws if Settings.CredentialTypes is empty. The setter schedules a re-render without
    /// awaiting it.
    /// </summary>
    public CredentialType? SelectedCredentialType
    {
        get => Settings.CredentialTypes.FirstOrDefault(p => p.UniqueId == Data.CardType) 
               ?? Settings.CredentialTypes.First();
        set
        {
            Data.CardType = value.UniqueId;
            _ = InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Uses the same fallback rule as SelectedCredentialType, applied to DisableReasons keyed by
    /// UniqueKey; unlike it, the setter does not request a re-render.
    /// </summary>
    public DisabledReason? SelectedDisabledReason
    {
        get => Settings.DisableReasons.FirstOrDefault(p => p.UniqueKey == Data.DisabledReason) 
               ?? Settings.DisableReasons.First();
        set => Data.DisabledReason = value.UniqueKey;
    }

    /// <summary>
    /// A stored value of zero or below maps to the placeholder entry, found by Id 0 or the
    /// description None, and a null selection writes 0 back. Returns null until EnableEditMode has
    /// loaded hostBasedMacros.
    /// </summary>
    public DataObjects.Programming.HostBasedMacro? SelectedHostBasedMacro
    {
        get
        {
            if ((Data?.HostBasedMacro ?? 0) <= 0)
            {
                return hostBasedMacros?.FirstOrDefault(p => p.Id == 0 || p.Description == "None");
            }
            
            return hostBasedMacros?.FirstOrDefault(p => p.Id == Data?.HostBasedMacro);
        }

        set
        {
            if (Data is null) return;
            Data.HostBasedMacro = value?.Id ?? 0;
        }
    }

    /// <summary>
    /// Pending changes collected while editing and sent by Save; both are replaced with empty
    /// collections each time edit mode starts.
    /// </summary>
    private List<AccessLevelGroup> accessLevelGroupsToRemove = new();

    private IEnumerable<AccessLevelGroup> accessLevelGroupsToAdd = new List<AccessLevelGroup>();
    private string Filter = String.Empty;

    private DataObjects.Hardware.Assa.AssaCardFormat[]? assaCardFormats;
    private DataObjects.Hardware.Schindler.SchindlerMasterGroup[]? schindlerMasterGroups;
    private DataObjects.Programming.HostBasedMacro[]? hostBasedMacros;

    /// <summary>
    /// Follows the same placeholder rule as SelectedHostBasedMacro. Choosing a format also
    /// overwrites the facility code with that format's default, and clearing it sets both values to
    /// 0, so a hand-entered facility code is lost whenever the format changes.
    /// </summary>
    public DataObjects.Hardware.Assa.AssaCardFormat? SelectedAssaCredentialFormat
    {
        get
        {
            if ((Data?.AssaCredentialFormat ?? 0) <= 0)
            {
                return assaCardFormats?.FirstOrDefault(p => p.Id == 0 || p.Description == "None");
            }
            
            return assaCardFormats?.FirstOrDefault(p => p.Id == Data?.AssaCredentialFormat);
        }

        set
        {
            if (Data is null) return;
            Data.AssaCredentialFormat = value?.Id ?? 0;
            Data.AssaFacilityCode = value?.DefaultFacilityCode ?? 0;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        base.OnInitialized();

        // A feature counts as on only when the lookup returns a non-null feature whose AsBool is
        // true.
        Flex.Common.License.Feature? assaFeature = License["DoorsASSA"];
        Flex.Common.License.Feature? schindlerFeature = License["Schindler"];
        Flex.Common.License.Feature? tkeFeature = License["Thyssenkrupp"];
        Flex.Common.License.Feature? otisFeature = License["Otis"];
        Flex.Common.License.Feature? mitsubishiFeature = License["Mitsubishi"];
        Flex.Common.License.Feature? koneFeature = License["KoneDops"];

        showAssaCardFormats = assaFeature is not null && assaFeature.AsBool;
        showSchindlerMasterGroup = schindlerFeature is not null && schindlerFeature.AsBool;
        showTkeElevatorFlags = tkeFeature is not null && tkeFeature.AsBool;
        showOtisElevatorFlags = otisFeature is not null && otisFeature.AsBool;
        showMitsubishiElevatorFlags = mitsubishiFeature is not null && mitsubishiFeature.AsBool;
        showKoneElevatorFlags = koneFeature is not null && koneFeature.AsBool;

        userInfo = await Storage.Retrieve<DataObjects.Privileges.UserInfo>();
    }

    /// <summary>
    /// Lookup lists are fetched only for licensed integrations. Host-based macros are always
    /// fetched and narrowed to credential macros plus the Id 0 entry, which the macro selector's
    /// placeholder rule relies on.
    /// </summary>
    private async Task EnableEditMode()
    {
        if(editMode) return;
        
        if(showAssaCardFormats)
            assaCardFormats = await Storage.Retrieve<DataObjects.Hardware.Assa.AssaCardFormat[]>();
        
        if(showSchindlerMasterGroup)
            schindlerMasterGroups = await Storage.Retrieve<DataObjects.Hardware.Schindler.SchindlerMasterGroup[]>();

        DataObjects.Programming.HostBasedMacro[]? hostMacros = await Storage.Retrieve<DataObjects.Programming.HostBasedMacro[]>();
        hostBasedMacros = hostMacros!
            .Where(h => h.Type == DataObjects.Programming.Enumerations.HostBasedMacroType.Credential || h.Id == 0)
            .ToArray();

        accessLevelGroupsToRemove = new();
        accessLevelGroupsToAdd = new List<AccessLevelGroup>();

        availableAccessLevels = await Storage.Retrieve<AccessLevelGroup[]>();
        _filteredAccessLevelGroups = availableAccessLevels.Where(p => p.CanAssign == true && 
                                                                      AccessLevelGroups.All(a => a.UniqueKey != p.UniqueKey));

        // Track is turned on before BeginEdit, and CancelEditMode reverses the two in the opposite
        // order. editMode is set only after every await has finished, so an exception while
        // loading leaves the card out of edit mode and a later call starts over.
        Data.Track = true;
        Data.BeginEdit();
        editMode = true;
    }
    
    /// <summary>
    /// Clears validation state, tells each rendered elevator-flag component to cancel, and rolls
    /// Data back before turning tracking off. Queued access-group changes are not cleared here;
    /// EnableEditMode resets them on the next entry.
    /// </summary>
    private void CancelEditMode()
    {
        if (editMode == false)
            return;
        
        editMode = false;
        editContext.MarkAsUnmodified();
        _schindlerElevatorFlagsModal?.CancelEdit();
        _tkeElevatorFlagsModal?.CancelEdit();
        _otisElevatorFlags?.CancelEdit();
        _mitsubishiElevatorFlags?.CancelEdit();
        _koneElevatorFlags?.CancelEdit();
        Data.CancelEdit();
        Data.Track = false;
    }
    
    private async Task Save()
    {
        if (saving)
            return;

        // Client-side validation runs only when the credential itself changed, so a save that only
        // touches access groups or elevator flags skips it.
        if (Data.EditState is EditState.Modified && !editContext.Validate())
        {
            string? validationMessages = string.Join("\r\n", editContext.ValidationMessages);
            
            Mixins.DisplayToast("Oops...", $"Some data has been entered incorrectly\r\n{validationMessages}", SweetAlertIcon.Warning);
            return;
        }

        saving = true;
        LoadState.LoadingStarted();

        // If the credential update fails, no access-group or flag requests are sent and editMode
        // stays true.
        if (await Update() == false)
        {
            saving = false;
            LoadState.LoadingFinished();
            return;
        }

        // Update may have replaced Data with the server's copy, so the changes are accepted on
        // that object.
        Data.AcceptChanges();

        // Removals are sent before additions. The local AccessLevelGroups list and the parent are
        // updated only on success; on failure the list is left as it was and the save continues.
        IEnumerable<Guid> accessGroupsToRemove = accessLevelGroupsToRemove.Select(p => p.UniqueKey);
        if (accessGroupsToRemove.Any())
        {
            JSendResponse removeResponse = await HttpClient.DeleteJSendAsync($"/api/v2/credential/{Data.UniqueKey}/accesslevel/groups",
                accessGroupsToRemove);

            if (removeResponse.IsSuccess())
            {
                foreach (AccessLevelGroup group in accessLevelGroupsToRemove)
                {
                    AccessLevelGroups.Remove(group);
                }

                await AccessLevelGroupsChanged.InvokeAsync(AccessLevelGroups);
            }
        }


        // All additions go in one request. On a validation failure, two named error fields each
        // pick a specific alert, with NoAdditionalProfileAdds taking precedence over
        // NoMultipleProfileAdds; any other validation error is shown against the form fields.
        IEnumerable<Guid> accessGroupsToAdd = accessLevelGroupsToAdd.Select(p => p.UniqueKey);
        if (accessGroupsToAdd.Any())
        {
            JSendResponse success = await HttpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}/accesslevel/groups", accessGroupsToAdd);
            
            if (success.IsSuccess())
            {
                foreach (AccessLevelGroup group in accessLevelGroupsToAdd)
                {
                    AccessLevelGroups.Add(group);
                }

                await AccessLevelGroupsChanged.InvokeAsync(AccessLevelGroups);
            }

            else if (success.HasFailedValidation())
            {
                IEnumerable<ValidationError>? errors = success.Deserialize<ValidationError[]>();
                
                var hasToastMessage = errors.Any(p => p.Field == "NoMultipleProfileAdds");
                var hasSweetAlertMessage = errors.Any(p => p.Field == "NoAdditionalProfileAdds");
                
                // Error message when user attempts to another Profile per interface
                if (hasSweetAlertMessage)
                {
                    await Mixins.Service.FireAsync(new SweetAlertOptions
                    {
                        Title = "Card already contains a Profile from an interface",
                        Text = "Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.",
                        Icon = SweetAlertIcon.Warning,
                        ShowCancelButton = false,
                        ConfirmButtonText = "OK",
                    });
                }
                // Error message when user attempts to another Profile
                else if (hasToastMessage)
                {
                    await Mixins.Service.FireAsync(new SweetAlertOptions
                    {
                        Text = "Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.",
                        Icon = SweetAlertIcon.Warning,
                        ShowCancelButton = false,
                        ConfirmButtonText = "OK",
                    });
                }
                else
                {
                    serverSideValidator.DisplayErrors(success);
                    Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
                }
            }
        }
        
        // Each elevator-flag component saves its own changes after the credential and access
        // groups, whether or not the access-group requests succeeded.
        if(_schindlerElevatorFlagsModal is not null)
            await _schindlerElevatorFlagsModal.SaveChanges();
            
        if(_tkeElevatorFlagsModal is not null) 
            await _tkeElevatorFlagsModal.SaveChanges();

        if (_otisElevatorFlags is not null)
            await _otisElevatorFlags.SaveChanges();
        
        if (_mitsubishiElevatorFlags is not null)
            await _mitsubishiElevatorFlags.SaveChanges();
        
        if (_koneElevatorFlags is not null)
            await _koneElevatorFlags.SaveChanges();
        
        // Reached only when the credential update succeeded; edit mode ends here.
        saving = false;
        editMode = false;
        LoadState.LoadingFinished();
    }

    /// <summary>
    /// Returns true without a request when nothing changed. A modified credential is sent with PUT,
    /// and on success Data is replaced by the deserialized response, so Data then refers to the
    /// returned instance rather than the one passed in. Any other EditState returns false with no
    /// request or message.
    /// </summary>
    private async Task<bool> Update()
    {
        if (Data.EditState == EditState.Unmodified)
            return true;

        if (Data.EditState == EditState.Modified)
        {
            JSendResponse response = await HttpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}", Data);

            if (response.IsSuccess())
            {
                DataObjects.CardholderDetails.Credential? newCredential = response.Deserialize<DataObjects.CardholderDetails.Credential>();
                Data = newCredential!;
                return true;
            }

            if (response.HasFailedValidation())
            {
                serverSideValidator.DisplayErrors(response);
                Mixins.DisplayToast("Oops...", $"Some data has been entered incorrectly \r\n {response.Message}", SweetAlertIcon.Warning);
            }
            else
            {
                Mixins.DisplayError(response);
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the same one-profile-per-interface warning that Save uses and always returns false.
    /// </summary>
    private async Task<bool> WarnMultipleAddProfiles()
    {
        await Mixins.Service.FireAsync(new SweetAlertOptions
        {
            Text = "Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.",
            Icon = SweetAlertIcon.Warning,
            ShowCancelButton = false,
            ConfirmButtonText = "OK",
        });

        return false;
    }
    
    /// <summary>
    /// Continues only if the dialog is confirmed, which gives a Value of the string true. If the
    /// API call fails, deleting is reset and no message is shown; on success deleting stays true
    /// and the parent receives the credential through OnDelete.
    /// </summary>
    private async Task Delete()
    {
        SweetAlertResult? result = await Mixins.Service.FireAsync(new SweetAlertOptions
        {
            Title = "Are you sure?",
            Text = "Do you wish to remove this credential?",
            Icon = SweetAlertIcon.Warning,
            ShowCancelButton = true,
            ConfirmButtonText = "<i class='fas fa-trash-alt'></i> Yes, remove it!",
            ConfirmButtonAriaLabel = "Trash can, yes, remove it!",
            CancelButtonText = "No, keep it"
        });

        if (result.Value != "true")
            return;

        deleting = true;

        JSendResponse response = await HttpClient.DeleteJSendAsync($"/api/v2/credential/{Data.UniqueKey}");

        if (response.IsSuccess() == false)
        {
            deleting = false;
            return;
        }

        await OnDelete.InvokeAsync(Data);
    }

    /// <summary>
    /// Rebuilds the picker list from the full cached list. An empty filter shows every assignable
    /// group not already on the credential; otherwise the name or description must contain the
    /// text, ignoring case, so "door" matches a group named "Front Doors". availableAccessLevels
    /// must already be loaded by EnableEditMode.
    /// </summary>
    public void OnTextChanged(string text)
    {
        Filter = text;

        if (string.IsNullOrEmpty(text))
        {
            _filteredAccessLevelGroups = availableAccessLevels
                .Where(p => p.CanAssign == true && AccessLevelGroups.All(a => a.UniqueKey != p.UniqueKey));
        }
        else
        {
            _filteredAccessLevelGroups = availableAccessLevels
                .Where(p => p.CanAssign == true && AccessLevelGroups.All(a => a.UniqueKey != p.UniqueKey))
                .Where(p => p.Name.Contains(text, StringComparison.OrdinalIgnoreCase) ||
                            p.Description.Contains(text, StringComparison.OrdinalIgnoreCase));
        }

        _ = InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only groups that are on the credential and listed as assignable in the cached list are
    /// affected. true queues each of them for removal, skipping any already queued; false unqueues
    /// them again and leaves queued groups that are not assignable untouched. Nothing is sent until
    /// Save.
    /// </summary>
    private void RemoveAllAccess(bool remove)
    {
        IEnumerable<AccessLevelGroup> currentGroups = AccessLevelGroups
            .Where(p => availableAccessLevels.Any(a => a.UniqueKey == p.UniqueKey && a.CanAssign == true));

        if (remove)
        {
            foreach (AccessLevelGroup? group in currentGroups
                .Where(item => accessLevelGroupsToRemove.All(p => p.UniqueKey != item.UniqueKey)))
            {
                accessLevelGroupsToRemove.Add(group);
            }
        }
        else
        {
            foreach (AccessLevelGroup? group in currentGroups
                         .Where(item => accessLevelGroupsToRemove.Any(p => p.UniqueKey == item.UniqueKey)))
            {
                accessLevelGroupsToRemove.Remove(group);
            }
        }
    }

    /// <summary>
    /// Writes straight to Data and schedules a re-render without awaiting it;
    /// VacationEnabledChecked below works the same way.
    /// </summary>
    private void UnlimitedUseLimitChanged(bool value)
    {
        Data.UnlimitedUseLimit = value;
        _ = InvokeAsync(StateHasChanged);
    }

    private void VacationEnabledChecked(bool value)
    {
        Data.VacationEnabled = value;
        _ = InvokeAsync(StateHasChanged);
    }
}
