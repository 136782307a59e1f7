/*
 * Shows and edits one cardholder record. OnInitializedAsync loads user rights, license, settings
 * and tenants from storage and the cardholder detail over HTTP, wrapped in LoadState calls so that
 * only the Loading component draws until loading ends. BuildRenderTree then builds a summary
 * column (image, name, tenant, groups, credentials) and a main column with three tabs; the tab
 * content and the action buttons depend on ActiveTabIndex and editingPersonnel. Modal components
 * are captured by reference while rendering and opened later by click handlers, and their
 * DataChanged callbacks replace Details so the page redraws with the returned data. Save, cancel
 * and delete each make a JSend HTTP call and report the result through the alert mixins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using BlazorComponentUtilities;
using BlazorStrap;
using Blazored.FluentValidation;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Layout;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Companion;
using Status = Flex.Client.DataObjects.Companion.Status;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Logging;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Workers;
using Flex.Common.License;
using Flex.Shared;
using Flex.Shared.DataObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Flex.Client.Pages.CardHolders;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/cardholder/{Id}")]
public class Detail : LoadableComponent
{
    /// <summary>
    /// Route value is cast to ShortGuid and its Guid form is used in the detail request URL, both
    /// on load and on cancel.
    /// </summary>
    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public Guid UniqueKey { get; set; }

    [Inject]
    private IStorageCaching _storage { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IAlertMixins Mixins { get; set; }

    [Inject]
    private ILogger<Detail> Logger { get; set; }

    /// <summary>
    /// Read from the query string and appended unchanged to the list URL when a delete completes.
    /// </summary>
    [SupplyParameterFromQuery(Name = "searchcriteria")]
    private string LastSearch { get; set; }

    [Inject]
    private ILicenseProvider LicenseProvider { get; set; }

    [Inject]
    private HttpClient HttpClient { get; set; }

    /// <summary>
    /// Component references are filled in only after a render that includes the component. Click
    /// handlers call Show on them and assume they are set. All four stay null while Details or
    /// settings is null, because BuildModals and the credentials tab are not rendered then.
    /// </summary>
    private AddCredential AddCredentialModal { get; set; }
    private EditCardholderGroups EditCardholderGroupsModal { get; set; }
    private CredentialsDetails _credentialsDetails { get; set; }
    private SelectTenant SelectTenantModal { get; set; }

    private DetailResult Details { get; set; }
    /// <summary>
    /// Starts as unavailable so Badging receives a non-null status before the local companion probe
    /// finishes, or when that probe is never made.
    /// </summary>
    private Status companionStatus = new() { Available = false };
    private DRARAVANFusion license;
    private Settings settings;
    /// <summary>
    /// While true, the details form is editable through the cascaded "EditMode" value, the
    /// Credentials and Badging tab links get the disabled class, and their content is hidden.
    /// </summary>
    private bool editingPersonnel = false;
    /// <summary>
    /// Switches the Delete menu item to a spinner while the DELETE request runs.
    /// </summary>
    private bool deleting = false;
    private FormlessEditContext editContext;
    private Tenant[] tenants;
    private ServerSideValidator serverSideValidator;
    private UserInfo _userInfo;
    private DeactivateCardholderModal _deactivateModal;
    /// <summary>
    /// Backing field; write through ActiveTabIndex so a re-render is scheduled.
    /// </summary>
    private int activeTabIndex = 0;
    /// <summary>
    /// Guards Update against running again while a PUT is in flight and switches the Save button to
    /// a spinner.
    /// </summary>
    private bool saving = false;

    /// <summary>
    /// CssBuilder adds "disabled-tablink" only while editing; otherwise the class string is empty.
    /// </summary>
    private string DisableTabWhileEditingPersonnelClass => new CssBuilder()
        .AddClass("disabled-tablink", editingPersonnel).Build();

    /// <summary>
    /// Null settings count as no segregation, so tenant UI and the SelectTenant modal are left out.
    /// </summary>
    private bool UsesSegregation => settings?.Segregation.UsesSegregation == true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Loading>(0);
        builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        builder.CloseComponent();

        // The Loading component is always emitted first; everything else waits until the load
        // state reports finished.
        if (LoadStateProvider == null || LoadStateProvider.IsLoading) return;

        // Missing user info or a false PERSONNELTABA right replaces the whole page with NoAccess.
        // The indexer result is cast to bool, so the stored value must be a boolean.
        if (_userInfo == null || !(bool)_userInfo[UserRights.PERSONNELTABA])
        {
            builder.OpenComponent<NoAccess>(2);
            builder.CloseComponent();
            return;
        }

        // Details stays null when the detail request fails or the license lookup stops
        // initialization; then only Loading is shown.
        if (Details != null)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex py-2 px-2");

            builder.OpenComponent<BSCol>(5);
            builder.AddAttribute(6, "XS", "3");
            builder.AddAttribute(7, "Class", "pt-3");
            builder.AddAttribute(8, "ChildContent", new RenderFragment(BuildSummaryColumn));
            builder.CloseComponent();

            builder.OpenComponent<BSCol>(104);
            builder.AddAttribute(105, "XS", "9");
            builder.AddAttribute(106, "ChildContent", new RenderFragment(BuildMainColumn));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // Modals need settings as well as Details. They are built after the main column, so their
        // references are captured after that column's first render.
        if (Details != null && settings != null)
        {
            BuildModals(builder);

            // The deactivate modal exists only for users with DEACTIVATECARD; otherwise
            // _deactivateModal stays null and the null value is cascaded to CardholderActions.
            if (_userInfo != null && (bool)_userInfo[UserRights.DEACTIVATECARD])
            {
                builder.OpenComponent<DeactivateCardholderModal>(249);
                builder.AddComponentReferenceCapture(250, value => _deactivateModal = (DeactivateCardholderModal)value);
                builder.CloseComponent();
            }
        }
    }

    private void BuildSummaryColumn(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSRow>(9);
        builder.AddAttribute(10, "Class", "pt-4");
        builder.AddAttribute(11, "ChildContent", new RenderFragment(row =>
        {
            row.OpenComponent<BSCol>(12);
            row.AddAttribute(13, "Class", "d-flex justify-content-center");
            row.AddAttribute(14, "ChildContent", new RenderFragment(col =>
            {
                col.OpenElement(15, "div");
                col.AddAttribute(16, "class", "pt-4");

                col.OpenComponent<BSRow>(17);
                col.AddAttribute(18, "ChildContent", new RenderFragment(imageRow =>
                {
                    imageRow.OpenComponent<BSCol>(19);
                    imageRow.AddAttribute(20, "Class", "text-center");
                    imageRow.AddAttribute(21, "ChildContent", new RenderFragment(imageCol =>
                    {
                        imageCol.OpenComponent<CardholderImage>(22);
                        imageCol.AddAttribute(23, "UniqueKey", Details.Cardholder.UniqueKey);
                        imageCol.AddAttribute(24, "ShowControls", true);
                        imageCol.AddAttribute(25, "width", "150");
                        imageCol.AddAttribute(26, "height", "150");
                        imageCol.CloseComponent();
                    }));
                    imageRow.CloseComponent();
                }));
                col.CloseComponent();

                col.OpenComponent<BSRow>(28);
                col.AddAttribute(29, "Class", "mt-2");
                col.AddAttribute(30, "ChildContent", new RenderFragment(nameRow =>
                {
                    nameRow.OpenComponent<BSCol>(31);
                    nameRow.AddAttribute(32, "Class", "text-center");
                    nameRow.AddAttribute(33, "ChildContent", new RenderFragment(nameCol =>
                    {
                        nameCol.OpenElement(34, "h2");
                        nameCol.OpenElement(35, "b");
                        // TrimEnd drops the trailing space when LastName is empty, e.g. "Ann" + "
                        // " + "" gives "Ann". A leading space from an empty FirstName is kept.
                        nameCol.AddContent(36, (Details.Cardholder.FirstName + " " + Details.Cardholder.LastName).TrimEnd());
                        nameCol.CloseElement();
                        nameCol.CloseElement();

                        nameCol.OpenElement(38, "span");
                        nameCol.AddAttribute(39, "class", "small d-block mt-1");
                        nameCol.AddContent(40, Details.Cardholder.Title);
                        nameCol.CloseElement();

                        nameCol.OpenElement(42, "span");
                        nameCol.AddAttribute(43, "class", "small d-block mt-1");
                        nameCol.AddContent(44, Details.Cardholder.Department);
                        nameCol.CloseElement();
                    }));
                    nameRow.CloseComponent();
                }));
                col.CloseComponent();

                // Tenant section needs both segregation and a loaded tenant list, because
                // BuildTenantSection reads tenants without a null check.
                if (UsesSegregation && tenants != null)
                {
                    col.OpenComponent<BSRow>(45);
                    col.AddAttribute(46, "Class", "mt-4");
                    col.AddAttribute(47, "ChildContent", new RenderFragment(tenantRow =>
                    {
                        tenantRow.OpenComponent<BSCol>(48);
                        tenantRow.AddAttribute(49, "ChildContent", new RenderFragment(BuildTenantSection));
                        tenantRow.CloseComponent();
                    }));
                    col.CloseComponent();
                }

                col.OpenComponent<BSRow>(67);
                col.AddAttribute(68, "Class", "mt-4");
                col.AddAttribute(69, "ChildContent", new RenderFragment(groupRow =>
                {
                    groupRow.OpenComponent<BSCol>(70);
                    groupRow.AddAttribute(71, "ChildContent", new RenderFragment(BuildGroupsSection));
                    groupRow.CloseComponent();
                }));
                col.CloseComponent();

                col.OpenComponent<BSRow>(89);
                col.AddAttribute(90, "Class", "mt-4");
                col.AddAttribute(91, "ChildContent", new RenderFragment(credentialRow =>
                {
                    credentialRow.OpenComponent<BSCol>(92);
                    credentialRow.AddAttribute(93, "ChildContent", new RenderFragment(BuildCredentialsSection));
                    credentialRow.CloseComponent();
                }));
                col.CloseComponent();

                col.CloseElement();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTenantSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "h2");
        builder.AddAttribute(51, "class", "font-medium blue-dot");
        builder.AddMarkupContent(52, "Tenant");
        // The pencil that opens SelectTenant appears only when more than one tenant exists; with
        // zero or one tenant there is nothing to pick.
        if (tenants.Length > 1)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "float-right");
            builder.OpenElement(55, "button");
            builder.AddAttribute(56, "type", "button");
            builder.AddAttribute(57, "class", "btn btn-link p-0");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectTenant));
            builder.AddMarkupContent(59, "<i class=\"fad fa-pencil-alt\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "text-left pl-5");
        // Builds a UniqueId-to-Name map and looks up the cardholder's TenantId. A null TenantId,
        // or an id that matches no tenant, falls through to "Not Assigned".
        if (Details.Cardholder.TenantId.HasValue &&
            tenants.ToDictionary(p => p.UniqueId, p => p.Name).TryGetValue(Details.Cardholder.TenantId.Value, out var tenantName))
        {
            builder.OpenElement(63, "span");
            builder.AddAttribute(64, "class", "small d-block mt-1");
            builder.AddContent(65, tenantName);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(66, "<span class=\"small d-block mt-1\">Not Assigned</span>");
        }
        builder.CloseElement();
    }

    private void BuildGroupsSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(72, "h2");
        builder.AddAttribute(73, "class", "font-medium blue-dot");
        builder.AddMarkupContent(74, "Groups");
        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "float-right");
        builder.OpenElement(77, "button");
        builder.AddAttribute(78, "type", "button");
        builder.AddAttribute(79, "class", "btn btn-link p-0");
        builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditGroups));
        builder.AddMarkupContent(81, "<i class=\"fad fa-pencil-alt\"></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "text-left pl-5");
        // One span per group in server order; an empty list renders an empty container under the
        // heading.
        foreach (PersonnelGroup group in Details.PersonnelGroups)
        {
            builder.OpenElement(85, "span");
            builder.AddAttribute(86, "class", "small d-block mt-1");
            builder.AddContent(87, group.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void BuildCredentialsSection(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(94, "<h2 class=\"font-medium blue-dot\">Credentials</h2>");
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "text-left pl-5");
        // The first card number gets a small top margin and later ones a larger one, so each
        // credential's block of access level groups stands apart.
        var first = true;
        foreach (Credential credential in Details.Credentials)
        {
            builder.OpenElement(97, "span");
            builder.AddAttribute(98, "class", "small d-block " + (first ? "mt-1" : "mt-4") + " font-weight-bold");
            builder.AddContent(99, credential.CardNumber);
            builder.CloseElement();

            // Access level groups are keyed by the credential's UniqueKey, and .Value expects that
            // key to be set. A credential with no entry shows only its card number.
            if (Details.AccessLevelGroups.TryGetValue(credential.UniqueKey.Value, out List<AccessLevelGroup> accessLevelGroups))
            {
                foreach (AccessLevelGroup accessLevelGroup in accessLevelGroups)
                {
                    builder.OpenElement(100, "span");
                    builder.AddAttribute(101, "class", "small d-block mt-2 pl-2");
                    builder.AddContent(102, accessLevelGroup.Name);
                    builder.CloseElement();
                }
            }

            first = false;
        }
        builder.CloseElement();
    }

    private void BuildMainColumn(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSRow>(107);
        builder.AddAttribute(108, "Class", "pt-3 mb-1");
        builder.AddAttribute(109, "ChildContent", new RenderFragment(row =>
        {
            row.OpenComponent<BSCol>(110);
            row.AddAttribute(111, "XS", "6");
            row.AddAttribute(112, "Class", "d-flex align-items-end flex");
            row.AddAttribute(113, "ChildContent", new RenderFragment(tabCol =>
            {
                tabCol.OpenComponent<DevExpress.Blazor.DxTabs>(114);
                // Two-way binding goes through the ActiveTabIndex property, whose setter schedules
                // a re-render so the action buttons and Visible flags follow the selected tab.
                tabCol.AddAttribute(115, "ActiveTabIndex", ActiveTabIndex);
                tabCol.AddAttribute(116, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, (int value) => { ActiveTabIndex = value; }));
                tabCol.AddAttribute(117, "ChildContent", new RenderFragment(tabs =>
                {
                    tabs.OpenComponent<DevExpress.Blazor.DxTab>(118);
                    tabs.AddAttribute(119, "Text", "Cardholder Details");
                    tabs.CloseComponent();

                    tabs.OpenComponent<DevExpress.Blazor.DxTab>(121);
                    tabs.AddAttribute(122, "Text", "Credentials");
                    // Only the greyed look comes from this class; the tab content itself is hidden
                    // through its Visible flag in BuildTabContent.
                    tabs.AddAttribute(123, "CssClass", DisableTabWhileEditingPersonnelClass);
                    tabs.CloseComponent();

                    tabs.OpenComponent<DevExpress.Blazor.DxTab>(125);
                    tabs.AddAttribute(126, "Text", "Badging");
                    tabs.AddAttribute(127, "CssClass", DisableTabWhileEditingPersonnelClass);
                    tabs.CloseComponent();
                }));
                tabCol.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<BSCol>(129);
            row.AddAttribute(130, "XS", "6");
            row.AddAttribute(131, "Class", "d-flex flex-row justify-content-end");
            row.AddAttribute(132, "ChildContent", new RenderFragment(BuildActions));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(179, "div");
        // License, user info and settings are cascaded with IsFixed, so descendants get the values
        // present at first render. All three are set during initialization, before Details allows
        // this column to render.
        builder.OpenComponent<CascadingValue<DRARAVANFusion>>(180);
        builder.AddAttribute(181, "Value", license);
        builder.AddAttribute(182, "IsFixed", true);
        builder.AddAttribute(183, "ChildContent", new RenderFragment(licenseScope =>
        {
            licenseScope.OpenComponent<CascadingValue<UserInfo>>(184);
            licenseScope.AddAttribute(185, "Value", _userInfo);
            licenseScope.AddAttribute(186, "IsFixed", true);
            licenseScope.AddAttribute(187, "ChildContent", new RenderFragment(userScope =>
            {
                userScope.OpenComponent<CascadingValue<Settings>>(188);
                userScope.AddAttribute(189, "Value", settings);
                userScope.AddAttribute(190, "IsFixed", true);
                userScope.AddAttribute(191, "ChildContent", new RenderFragment(BuildTabContent));
                userScope.CloseComponent();
            }));
            licenseScope.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        // Tab 0 shows Edit, or Save and Cancel while editing, plus the cardholder actions menu.
        if (ActiveTabIndex == 0)
        {
            if (editingPersonnel)
            {
                // While saving, the button has no OnClick, so it only shows progress.
                if (saving)
                {
                    builder.OpenComponent<BSButton>(133);
                    builder.AddAttribute(134, "Color", Color.Warning);
                    builder.AddAttribute(135, "Class", "active mr-2");
                    builder.AddAttribute(136, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddMarkupContent(137, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span> Saving...");
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<BSButton>(138);
                    builder.AddAttribute(139, "Class", "mr-2");
                    builder.AddAttribute(140, "Color", Color.Warning);
                    builder.AddAttribute(141, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
                    builder.AddAttribute(142, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddMarkupContent(143, "<i class=\"far fa-save mr-1\"></i> Save");
                    }));
                    builder.CloseComponent();
                }

                builder.OpenComponent<BSButton>(144);
                builder.AddAttribute(145, "Color", Color.Danger);
                builder.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs p) =>
                {
                    // Cancel reloads the stored cardholder, clears the modified flag and leaves
                    // edit mode.
                    var res = await HttpClient.GetJsendAsync($"/ui/personnel/advanced/{((ShortGuid)Id).Guid}");
                    if (res.IsSuccess())
                    {
                        // Only Cardholder is replaced; groups, credentials and access levels in
                        // Details keep their current values.
                        Details.Cardholder = res.Deserialize<DetailResult>().Cardholder;
                    }
                    editContext.MarkAsUnmodified();
                    editingPersonnel = false;
                }));
                builder.AddAttribute(147, "ChildContent", new RenderFragment(content =>
                {
                    content.AddMarkupContent(148, "<i class=\"fas fa-times mr-1\"></i> Cancel");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<BSButton>(149);
                builder.AddAttribute(150, "Class", "mr-2");
                builder.AddAttribute(151, "Color", Color.Success);
                builder.AddAttribute(152, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs p) =>
                {
                    // Entering edit mode only flips the flag. The form already holds
                    // Details.Cardholder, so edits change that object directly until Save or
                    // Cancel.
                    editingPersonnel = true;
                }));
                builder.AddAttribute(153, "ChildContent", new RenderFragment(content =>
                {
                    content.AddMarkupContent(154, "<i class=\"fas fa-pen mr-1\"></i> Edit");
                }));
                builder.CloseComponent();
            }

            // The actions menu is hidden while editing so that delete or deactivate cannot start
            // during unsaved edits.
            if (!editingPersonnel)
            {
                builder.OpenComponent<CascadingValue<DeactivateCardholderModal>>(155);
                builder.AddAttribute(156, "Value", _deactivateModal);
                builder.AddAttribute(157, "ChildContent", new RenderFragment(scope =>
                {
                    scope.OpenComponent<CardholderActions>(158);
                    scope.AddAttribute(159, "UniqueKey", Details.Cardholder.UniqueKey);
                    scope.AddAttribute(160, "ChildContent", new RenderFragment(BuildDeleteAction));
                    scope.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        // Add Credential appears only on tab 1 and needs the ADDCARD right. It is also disabled
        // while editing, which keeps it inactive even though the tab content is hidden then.
        if (ActiveTabIndex == 1 && (bool)_userInfo[UserRights.ADDCARD])
        {
            builder.OpenComponent<BSButton>(171);
            builder.AddAttribute(172, "Color", Color.Success);
            builder.AddAttribute(173, "Class", "ml-2");
            builder.AddAttribute(174, "IsDisabled", editingPersonnel);
            builder.AddAttribute(175, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddCredential));
            builder.AddAttribute(176, "ChildContent", new RenderFragment(content =>
            {
                content.AddContent(177, "Add Credential");
            }));
            builder.CloseComponent();
        }
    }

    private void BuildDeleteAction(RenderTreeBuilder builder)
    {
        // Users without DELETEPERSONNEL get no delete entry in the actions menu at all.
        if (!(bool)_userInfo[UserRights.DELETEPERSONNEL]) return;

        if (deleting)
        {
            builder.OpenComponent<BSDropdownItem>(161);
            builder.AddAttribute(162, "href", "javascript:void(0);");
            builder.AddAttribute(163, "Class", "text-danger");
            builder.AddAttribute(164, "ChildContent", new RenderFragment(content =>
            {
                content.AddMarkupContent(165, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span> Deleting");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<BSDropdownItem>(166);
            // Delete is started from a lambda with no MouseEventArgs, because Delete takes no
            // arguments.
            builder.AddAttribute(167, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs p) => Delete()));
            builder.AddAttribute(168, "Class", "text-danger");
            builder.AddAttribute(169, "ChildContent", new RenderFragment(content =>
            {
                content.AddMarkupContent(170, "<i class=\"fas fa-trash-alt mr-1\"></i> Delete");
            }));
            builder.CloseComponent();
        }
    }

    private void BuildTabContent(RenderTreeBuilder builder)
    {
        // The edit context wraps Details.Cardholder and hosts the FluentValidation and server-side
        // validators. Its captured reference is what Update validates, and the captured
        // ServerSideValidator shows field errors returned by the PUT.
        builder.OpenComponent<FormlessEditContext>(192);
        builder.AddAttribute(193, "Model", Details.Cardholder);
        builder.AddAttribute(194, "ChildContent", new RenderFragment<EditContext>(context => form =>
        {
            form.OpenComponent<CascadingValue<bool>>(195);
            form.AddAttribute(196, "Value", editingPersonnel);
            form.AddAttribute(197, "Name", "EditMode");
            form.AddAttribute(198, "ChildContent", new RenderFragment(editScope =>
            {
                editScope.OpenComponent<FluentValidationValidator>(199);
                editScope.CloseComponent();

                editScope.OpenComponent<ServerSideValidator>(201);
                editScope.AddComponentReferenceCapture(202, value => serverSideValidator = (ServerSideValidator)value);
                editScope.CloseComponent();

                editScope.OpenComponent<CardholderDetails>(204);
                editScope.AddAttribute(205, "Data", Details.Cardholder);
                // All three tab components are rendered on every pass and get a Visible flag
                // instead of being added and removed, so each keeps its component instance across
                // tab switches.
                editScope.AddAttribute(206, "Visible", ActiveTabIndex == 0);
                editScope.AddAttribute(207, "Settings", settings);
                editScope.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(208, value => editContext = (FormlessEditContext)value);
        builder.CloseComponent();

        builder.OpenComponent<CredentialsDetails>(210);
        builder.AddAttribute(211, "Data", Details);
        // Credential changes made on the tab replace the whole DetailResult, which also updates
        // the summary column's credential list.
        builder.AddAttribute(212, "DataChanged", EventCallback.Factory.Create<DetailResult>(this, (DetailResult p) => { Details = p; }));
        builder.AddAttribute(213, "Visible", ActiveTabIndex == 1 && !editingPersonnel);
        builder.AddComponentReferenceCapture(214, value => _credentialsDetails = (CredentialsDetails)value);
        builder.CloseComponent();

        builder.OpenComponent<CascadingValue<Status>>(216);
        builder.AddAttribute(217, "Value", companionStatus);
        builder.AddAttribute(218, "ChildContent", new RenderFragment(companionScope =>
        {
            companionScope.OpenComponent<Components.Cardholders.Badging>(219);
            companionScope.AddAttribute(220, "Data", Details);
            companionScope.AddAttribute(221, "Visible", ActiveTabIndex == 2 && !editingPersonnel);
            // Badging can replace the companion status held here, which is then cascaded back to
            // it on the next render.
            companionScope.AddAttribute(222, "CompanionStatusChanged", EventCallback.Factory.Create<Status>(this, (Status p) => { companionStatus = p; }));
            companionScope.AddAttribute(223, "OnCompanionProxCard", EventCallback.Factory.Create<ProxCardData>(this, OnCompanionProxCard));
            // The reference is assigned only after a render completes. On the first render this
            // passes null, and the captured modal reaches Badging on a later render.
            companionScope.AddAttribute(224, "AddCredentialModal", AddCredentialModal);
            companionScope.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildModals(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<DRARAVANFusion>>(225);
        builder.AddAttribute(226, "Value", license);
        builder.AddAttribute(227, "IsFixed", true);
        builder.AddAttribute(228, "ChildContent", new RenderFragment(licenseScope =>
        {
            licenseScope.OpenComponent<CascadingValue<UserInfo>>(229);
            licenseScope.AddAttribute(230, "Value", _userInfo);
            licenseScope.AddAttribute(231, "IsFixed", true);
            licenseScope.AddAttribute(232, "ChildContent", new RenderFragment(userScope =>
            {
                userScope.OpenComponent<AddCredential>(233);
                userScope.AddAttribute(234, "Details", Details);
                // After a credential is added, Details is replaced and the credentials tab is told
                // to refresh from the new data.
                userScope.AddAttribute(235, "DataChanged", EventCallback.Factory.Create<DetailResult>(this, (DetailResult p) =>
                {
                    Details = p;
                    _credentialsDetails.Refresh();
                }));
                userScope.AddComponentReferenceCapture(236, value => AddCredentialModal = (AddCredential)value);
                userScope.CloseComponent();

                userScope.OpenComponent<EditCardholderGroups>(238);
                userScope.AddAttribute(239, "Details", Details);
                userScope.AddAttribute(240, "Tenants", tenants);
                userScope.AddAttribute(241, "TenantsEnabled", UsesSegregation);
                // Group and tenant edits return a new DetailResult that replaces Details, so the
                // summary column shows the saved groups or tenant.
                userScope.AddAttribute(242, "DataChanged", EventCallback.Factory.Create<DetailResult>(this, (DetailResult p) => { Details = p; }));
                userScope.AddComponentReferenceCapture(243, value => EditCardholderGroupsModal = (EditCardholderGroups)value);
                userScope.CloseComponent();

                if (UsesSegregation)
                {
                    userScope.OpenComponent<SelectTenant>(244);
                    userScope.AddAttribute(245, "Details", Details);
                    userScope.AddAttribute(246, "Tenants", tenants);
                    userScope.AddAttribute(247, "DataChanged", EventCallback.Factory.Create<DetailResult>(this, (DetailResult p) => { Details = p; }));
                    userScope.AddComponentReferenceCapture(248, value => SelectTenantModal = (SelectTenant)value);
                    userScope.CloseComponent();
                }
            }));
            licenseScope.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Marks loading as started so BuildRenderTree shows only the Loading component until
        // LoadingFinished below.
        LoadState.LoadingStarted();

        _userInfo = await _storage.Retrieve<UserInfo>();

        license = await LicenseProvider.Retrieve<DRARAVANFusion>();

        // Without a license the page shows a dialog that cannot be closed by escape, cancel or an
        // outside click. It ends loading with Details still null, so settings, tenants and the
        // cardholder are never fetched.
        if (license == null)
        {
            Mixins.DisplayError(null, "Unable to retrieve license information.</br>Please refresh licensing in DRARAVAN Fusion", p =>
            {
                p.AllowEscapeKey = false;
                p.ShowCancelButton = false;
                p.AllowOutsideClick = false;
            });
            LoadState.LoadingFinished();
            return;
        }
            
        // The null-conditional makes a missing Badging entry compare as false, so the companion is
        // probed only when the licensed count is above zero.
        if (license["Badging"]?.AsInt32 > 0)
        {
            // CompanionStatus is async void and not awaited, so loading continues while it runs.
            // Its result is stored without a re-render call and shows on the next render.
            CompanionStatus();
        }
        
        settings = await _storage.Retrieve<Settings>();
        tenants = await _storage.Retrieve<Tenant[]>();

        // Request failure is not reported here; Details stays null and the page renders nothing
        // past the loading indicator.
        var res = await HttpClient.GetJsendAsync($"/ui/personnel/advanced/{((ShortGuid)Id).Guid}");
        if (res.IsSuccess())
        {
            Details = res.Deserialize<DetailResult>();
        }

        LoadState.LoadingFinished();
    }

    /// <summary>
    /// The setter writes the field and schedules StateHasChanged through InvokeAsync, so a tab
    /// change from the DevExpress callback redraws the actions and tab content.
    /// </summary>
    private int ActiveTabIndex
    {
        get => activeTabIndex;
        set
        {
            activeTabIndex = value;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Builds a new credential from settings and the cardholder, fills card number and facility
    /// code from the companion's card reading, stamps Printed with local time and opens the
    /// AddCredential modal so the user confirms before saving.
    /// </summary>
    private async Task OnCompanionProxCard(ProxCardData data)
    {
        var cred = Credential.Create(settings, Details.Cardholder);
        cred.CardNumber = data.NumberValue;
        cred.FacilityCode = data.FacilityCodeValue;
        cred.Printed = DateTime.Now;
        await AddCredentialModal.Show(cred);
    }

    /// <summary>
    /// Asks the local companion service for its status with a 500 ms timeout. A timeout surfaces as
    /// OperationCanceledException and is ignored, leaving the previous status, which starts as
    /// unavailable. Any other exception is logged at information level. An error response sets the
    /// status to unavailable.
    /// </summary>
    private async void CompanionStatus()
    {
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(500) };
            var res = await client.GetJsendAsync("http://localhost:47926/companion/status");
            if (res.IsSuccess())
            {
                companionStatus = res.Deserialize<Status>();
                Logger.LogInformation(companionStatus);
            }
            else
            {
                companionStatus = new Status { Available = false };
                Logger.LogWarning("Error response from companion status: " + res.Message);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            Logger.LogInformation(e, "Unable to connected to the Flex Companion");
        }
    }

    /// <summary>
    /// Steps run in order: re-entry guard, client-side validation, then the PUT. The saving flag is
    /// cleared in each of the three result branches, so the Save button comes back after a success,
    /// a validation failure or another error.
    /// </summary>
    private async Task Update()
    {
        if (saving) return;

        if (!editContext.Validate())
        {
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly");
            return;
        }

        saving = true;

        var result = await HttpClient.PutJSendAsync($"/api/v2/cardholder/{Details.Cardholder.UniqueKey}",
            Details.Cardholder);

        if (result.IsSuccess())
        {
            // The server's copy of the cardholder replaces the edited object, so values it
            // normalizes are shown after the save.
            Details.Cardholder = result.Deserialize<Cardholder>();
            editingPersonnel = false;
            saving = false;
            Mixins.DisplayToast("Cardholders updated successfully ", null, icon: SweetAlertIcon.Success);
        }
        else if (result.HasFailedValidation())
        {
            saving = false;
            serverSideValidator.DisplayErrors(result);
            Mixins.DisplayToast("Oops...", "Some data has been entered incorrectly");
        }
        else
        {
            saving = false;
            Mixins.DisplayError(result);
        }
    }

    /// <summary>
    /// These handlers open the modals captured by reference during rendering; they rely on that
    /// render having happened.
    /// </summary>
    private Task OnAddCredential()
    {
        return AddCredentialModal.Show();
    }

    private Task OnEditGroups()
    {
        return EditCardholderGroupsModal.Show();
    }

    private Task OnSelectTenant()
    {
        return SelectTenantModal.Show();
    }

    private async Task Delete()
    {
        // Shows a SweetAlert2 confirmation dialog; only the confirm button yields the value
        // "true", so cancel or dismissal returns without deleting.
        var confirmation = await Mixins.Service.FireAsync(new SweetAlertOptions
        {
            Title = "Are you sure?",
            Text = "Do you wish to remove this cardholder record?",
            Icon = SweetAlertIcon.Warning,
            ShowCancelButton = true,
            ConfirmButtonText = "<i class='fas fa-trash-alt'></i> Yes, remove it!",
            ConfirmButtonAriaLabel = "Trash can, yes, remove it!",
            CancelButtonText = "No, keep it"
        });

        if (confirmation.Value != "true") return;

        deleting = true;

        // Forces a render so the spinner shows before the DELETE request is awaited.
        await InvokeAsync(StateHasChanged);

        var result = await HttpClient.DeleteJSendAsync($"/api/v2/cardholder/{Details.Cardholder.UniqueKey}");
        if (result.IsSuccess())
        {
            Mixins.DisplayToast("Cardholder was removed successfully", null, icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayError(result);
        }

        // Runs after both success and error, returning to the list with the saved search criteria
        // appended.
        NavigationManager.NavigateTo("/cardholders?searchcriteria=" + LastSearch);
    }
}
