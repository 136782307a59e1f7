/*
 * A Blazor modal lets the user choose which personnel groups a cardholder belongs to, with the
 * markup built by hand in BuildRenderTree. Show loads the cached groups and marks the cardholder's
 * current groups as checked. When tenants are enabled it first wraps each group so a tenant name
 * can be shown, then opens the modal. Save compares the checked list with Details.PersonnelGroups
 * by UniqueKey and sends a DELETE for removed keys and a POST for added keys. If either request
 * succeeds, it rebuilds the groups and per-credential access level groups on Details and raises
 * DataChanged.
 */
using System.Linq.Expressions;
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.Services.Abstractions;
using Flex.Shared.DataObjects;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Flex.Client.Components.Shared;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class EditCardholderGroups : LoadableComponent
{
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IStorageCaching Storage { get; set; } = default!;
    [Inject] private IAlertMixins Mixins { get; set; } = default!;
    [Inject] private ILogger<EditCardholderGroups> Logger { get; set; } = default!;
    [Inject] private HttpClient HttpClient { get; set; } = default!;

    [Parameter] public DataObjects.CardholderDetails.DetailResult Details { get; set; } = default!;

    [Parameter] public EventCallback<DataObjects.CardholderDetails.DetailResult> DataChanged { get; set; }

    [Parameter] public DataObjects.CardholderDetails.Tenant[]? Tenants { get; set; }

    [Parameter] public bool TenantsEnabled { get; set; }

    /// <summary>
    /// A copy of a PersonnelGroup that also exposes a Tenant column. The tenant name is looked up
    /// by TenantId in the array passed to the constructor.
    /// </summary>
    private class TenantPersonnelGroup : PersonnelGroup
    {
        private readonly DataObjects.CardholderDetails.Tenant[]? _tenants;

        public TenantPersonnelGroup(DataObjects.CardholderDetails.Tenant[]? tenants) => _tenants = tenants;

        public string Tenant
        {
            get
            {
                // Returns an empty string when the group has no tenant id or no tenant array was
                // supplied.
                if (TenantId.HasValue && _tenants is not null)
                    return _tenants.FirstOrDefault(p => p.UniqueId == TenantId)?.Name!;
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Set by the component reference capture in BuildRenderTree, so Show and the Hide calls only
    /// work after the first render.
    /// </summary>
    private BSModal Modal;

    /// <summary>
    /// Bound two-way to the list box. Save compares it against Details.PersonnelGroups to decide
    /// what to add and remove.
    /// </summary>
    private IEnumerable<IPersonnelGroup> _selectedGroups = Array.Empty<IPersonnelGroup>();
    /// <summary>
    /// Stays null until Show runs, and the modal body renders no list box while it is null.
    /// </summary>
    private IEnumerable<IPersonnelGroup>? _personnelGroups;
    /// <summary>
    /// Bound to the footer toggle and sent only with the add request; removals get their own flag
    /// from a confirmation prompt.
    /// </summary>
    private bool addDefaultAccessLevels = true;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match frames between renders.
    /// AddColumn uses three numbers per call, which is why the columns start at 21, 24 and 27.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Class", "modal-partial-full");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<Loading>(3);
            modal.AddAttribute(4, "LoadStateProvider", LoadStateProvider);
            modal.CloseComponent();

            modal.OpenComponent<BSModalHeader>(5);
            modal.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Modal.Hide(); }));
            modal.AddAttribute(7, "ChildContent", (RenderFragment)(header =>
                header.AddMarkupContent(8, "<i class=\"fad fa-users mr-2\"></i> Edit assigned cardholder groups")));
            modal.CloseComponent();

            modal.OpenComponent<BSModalBody>(9);
            modal.AddAttribute(10, "ChildContent", (RenderFragment)(body =>
            {
                if (_personnelGroups != null)
                {
                    body.OpenComponent<DxListBox<IPersonnelGroup, IPersonnelGroup>>(11);
                    body.AddAttribute(12, "CssClass", "mt-2");
                    body.AddAttribute(13, "Data", _personnelGroups);
                    body.AddAttribute(14, "ShowCheckboxes", true);
                    body.AddAttribute(15, "SelectionMode", ListBoxSelectionMode.Multiple);
                    body.AddAttribute(16, "ListRenderMode", ListRenderMode.Virtual);
                    body.AddAttribute(17, "Values", _selectedGroups);
                    // ValuesChanged writes the new selection back and ValuesExpression names the
                    // bound field, which together make the list box binding two-way.
                    body.AddAttribute(18, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<IPersonnelGroup>>(this,
                        (IEnumerable<IPersonnelGroup> value) => { _selectedGroups = value; }));
                    body.AddAttribute(19, "ValuesExpression", (Expression<Func<IEnumerable<IPersonnelGroup>>>)(() => _selectedGroups));
                    body.AddAttribute(20, "Columns", (RenderFragment)(columns =>
                    {
                        // The Tenant field exists only on TenantPersonnelGroup, which Show
                        // produces only when TenantsEnabled is true.
                        if (TenantsEnabled)
                            AddColumn(columns, 21, "Tenant", "Tenant");
                        AddColumn(columns, 24, "Name", "Name");
                        AddColumn(columns, 27, "MemberCount", "Member Count");
                    }));
                    body.CloseComponent();
                }
            }));
            modal.CloseComponent();

            modal.OpenElement(30, "div");
            modal.AddAttribute(31, "class", "modal-footer-no-justify justify-content-between");

            modal.OpenElement(32, "div");
            modal.OpenComponent<Toggle<bool>>(33);
            modal.AddAttribute(34, "OnText", "Yes");
            modal.AddAttribute(35, "OffText", "No");
            modal.AddAttribute(36, "Value", addDefaultAccessLevels);
            modal.AddAttribute(37, "ValueChanged", new Action<bool>(value => { addDefaultAccessLevels = value; }));
            modal.CloseComponent();
            modal.AddMarkupContent(38, "<label class=\"ml-2\">Apply default access levels</label>");
            modal.CloseElement();

            modal.OpenElement(39, "div");
            modal.OpenComponent<BSButton>(40);
            modal.AddAttribute(41, "Color", Color.Secondary);
            modal.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Modal.Hide(); }));
            modal.AddAttribute(43, "ChildContent", (RenderFragment)(button => button.AddContent(44, "Close")));
            modal.CloseComponent();
            modal.OpenComponent<BSButton>(45);
            modal.AddAttribute(46, "Color", Color.Primary);
            modal.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            modal.AddAttribute(48, "ChildContent", (RenderFragment)(button => button.AddContent(49, "Save")));
            modal.CloseComponent();
            modal.CloseElement();

            modal.CloseElement();
        }));
        builder.AddComponentReferenceCapture(50, value => Modal = (BSModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence, sequence + 1 and sequence + 2, so callers must leave a gap of at least three
    /// between calls.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption)
    {
        builder.OpenComponent<DxListEditorColumn>(sequence);
        builder.AddAttribute(sequence + 1, "FieldName", fieldName);
        builder.AddAttribute(sequence + 2, "Caption", caption);
        builder.CloseComponent();
    }

    /// <summary>
    /// Asks the server for the default access level groups tied to this cardholder's groups,
    /// returned as a dictionary keyed by Guid. The user is prompted only if any entry has at least
    /// one group. Returns true only when the user confirms; a failed request or a dismissed prompt
    /// gives false.
    /// </summary>
    private async Task<bool> HasDefaultAccessLevelGroups()
    {
        bool result = false;
        string url = $"/api/v2/cardholder/{Details.Cardholder.UniqueKey}/memberOfDefaultAccessLevelGroups";

        var response = await HttpClient.GetJsendAsync(url);
        if (response.IsSuccess())
        {
            var accessLevelAssignments = response.Deserialize<Dictionary<Guid, IEnumerable<DataObjects.Hardware.AccessLevelGroup>>>();
            if (accessLevelAssignments.Any(p => p.Value.Any()))
            {
                var confirmation = await Mixins.Service.FireAsync(new()
                {
                    Title = "1 or more default access levels exist for these groups",
                    Text = "Remove default access levels?",
                    Icon = SweetAlertIcon.Question,
                    ShowCancelButton = true,
                    ConfirmButtonText = "Yes",
                    CancelButtonText = "No"
                });
                // The alert result carries its answer as a string, so only a confirm counts as
                // "true".
                result = confirmation.Value == "true";
            }
        }
        return result;
    }

    private async Task Save()
    {
        LoadState.LoadingStarted();

        bool success = false;
        var url = "api/v2/cardholder/".AppendPathSegments(Details.Cardholder.UniqueKey, "groups");
        // Groups the cardholder has now but are no longer checked, matched by UniqueKey. The query
        // is lazy and is enumerated before Details is changed further down.
        var toRemove = Details.PersonnelGroups.Where(p => _selectedGroups.All(d => d.UniqueKey != p.UniqueKey));
        if (toRemove.Any())
        {
            // The prompt about default access levels is shown only when something is being
            // removed.
            bool removeDefaults = await HasDefaultAccessLevelGroups();
            var removeResponse = await HttpClient.DeleteJSendAsync(
                url.SetQueryParam("removeDefaultAccessLevels", removeDefaults, NullValueHandling.Remove),
                toRemove.Select(p => p.UniqueKey));
            if (removeResponse.IsSuccess())
            {
                success = true;
            }
            else
            {
                Mixins.DisplayError(removeResponse);
            }
        }
        // Checked groups the cardholder does not yet have. For example, with current groups {A, B}
        // and checked groups {B, C}, A is removed and C is added.
        var toAdd = _selectedGroups.Where(p => Details.PersonnelGroups.All(d => d.UniqueKey != p.UniqueKey));
        if (toAdd.Any())
        {
            var addResponse = await HttpClient.PostJSendAsync(
                url.SetQueryParam("addDefaultAccessLevels", addDefaultAccessLevels, NullValueHandling.Remove),
                toAdd.Select(p => p.UniqueKey));
            if (addResponse.IsSuccess())
            {
                success = true;
            }
            else
            {
                Mixins.DisplayError(addResponse);
            }
        }
        // True if either request succeeded, so a failed removal with a successful add still
        // refreshes Details. If nothing changed, neither request runs and the modal stays open
        // without a toast.
        if (success)
        {
            // TenantPersonnelGroup derives from PersonnelGroup, so the wrapped items pass this
            // filter too.
            var selected = _selectedGroups.OfType<PersonnelGroup>().ToList();
            Details.PersonnelGroups.Clear();
            Details.PersonnelGroups.AddRange(selected);
            // Rebuilt per credential with one request each, keyed by the credential's UniqueKey. A
            // credential whose request fails is left out of the dictionary.
            Details.AccessLevelGroups.Clear();
            foreach (var credential in Details.Credentials)
            {
                var groupsResponse = await HttpClient.GetJsendAsync($"/api/v2/credential/{credential.UniqueKey}/accesslevel/groups");
                if (groupsResponse.IsSuccess())
                {
                    var accessLevelGroups = groupsResponse.Deserialize<IEnumerable<DataObjects.Hardware.AccessLevelGroup>>();
                    Details.AccessLevelGroups.Add(credential.UniqueKey!.Value, accessLevelGroups.ToList()!);
                }
            }
            // The parent is notified with the updated Details before the modal closes.
            await DataChanged.InvokeAsync(Details);
            Modal.Hide();
            Mixins.DisplayToast("Cardholder groups edited successfully");
        }

        LoadState.LoadingFinished();
    }

    public async Task Show()
    {
        // Groups come from the client-side storage cache, not from a fresh server call.
        var allGroups = await Storage.Retrieve<PersonnelGroup[]>();
        if (TenantsEnabled)
        {
            // Groups with an empty key are filtered out. When tenancy is on, each remaining group
            // is copied into a wrapper that can resolve its tenant name.
            _personnelGroups = allGroups.Where(p => p.UniqueKey != Guid.Empty)
                                 .Select(p => new TenantPersonnelGroup(Tenants)
                                 {
                                     Description = p.Description,
                                     Name = p.Name,
                                     MemberCount = p.MemberCount,
                                     TenantId = p.TenantId,
                                     UniqueKey = p.UniqueKey
                                 });
        }
        else
        {
            _personnelGroups = allGroups.Where(p => p.UniqueKey != Guid.Empty);
        }
        // Preselects the available groups whose UniqueKey matches one the cardholder already has.
        _selectedGroups = _personnelGroups.Where(p => Details.PersonnelGroups.Any(d => d.UniqueKey == p.UniqueKey));

        Modal.Show();
    }
}
