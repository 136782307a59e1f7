/*
 * Modal dialog that sends a deactivation request for one cardholder. During initialization it
 * reads cached settings and fills two combo boxes with only the cardholder and credential types
 * marked CanAssign. The chosen values are written straight back into the CardholderType and
 * CredentialType parameters. A caller keeps a component reference and calls Show. The Deactivate
 * button then calls Update, which posts the request, shows a toast or an error, and closes the
 * dialog only on success. The "deactivate all" checkbox appears only when a single credential key
 * was passed in; otherwise the request always deactivates all.
 */
using System.Linq.Expressions;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.API.DataObjects;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.Extensions;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class DeactivateCardholderModal : LoadableComponent
{
    #region Properties

    [Parameter]
    public Guid CardholderUniqueKey { get; set; }

    [Parameter]
    public Guid? CredentialUniqueKey { get; set; }

    [Parameter]
    public int? CardholderType { get; set; }

    [Parameter]
    public int? CredentialType { get; set; }

    #endregion

    #region Fields

    private List<CardholderType> _personnelTypes = new();
    private List<CredentialType> _credentialTypes = new();
    
    private bool _deactivateAll;
    private bool _showing;
    private BSModal _modal = default!;

    #endregion

    /// <summary>
    /// The tree is built by hand, and each sequence number is a literal tied to its call site so
    /// the renderer can diff frames. New elements should take unused numbers instead of renumbering
    /// the existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Size", BlazorStrap.Size.Large);
        builder.AddAttribute(2, "IsCentered", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(modalBuilder =>
        {
            modalBuilder.OpenComponent<BSModalHeader>(4);
            // Clicking the header's close control runs the same Hide as the Cancel button.
            modalBuilder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
            modalBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(7, "Deactivate Cardholder");
            }));
            modalBuilder.CloseComponent();

            modalBuilder.OpenComponent<BSModalBody>(9);
            modalBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenComponent<Loading>(11);
                // This overlay follows the LoadingStarted and LoadingFinished calls in
                // OnInitializedAsync and Update, so it shows while settings load and while the
                // request is pending.
                bodyBuilder.AddAttribute(12, "LoadStateProvider", LoadStateProvider);
                bodyBuilder.CloseComponent();

                bodyBuilder.OpenComponent<DxFormLayout>(14);
                bodyBuilder.AddAttribute(15, "CaptionPosition", CaptionPosition.Horizontal);
                bodyBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(layoutBuilder =>
                {
                    layoutBuilder.OpenComponent<DxFormLayoutItem>(17);
                    layoutBuilder.AddAttribute(18, "Caption", "Cardholder Type:");
                    layoutBuilder.AddAttribute(19, "BeginRow", true);
                    layoutBuilder.AddAttribute(20, "ColSpanMd", 12);
                    // The context argument that the form layout item passes is not used.
                    layoutBuilder.AddAttribute(21, "ChildContent", (RenderFragment<object>)(context => itemBuilder =>
                    {
                        itemBuilder.OpenComponent<DxComboBox<CardholderType, int?>>(22);
                        itemBuilder.AddAttribute(23, "Data", _personnelTypes);
                        itemBuilder.AddAttribute(24, "AllowUserInput", false);
                        itemBuilder.AddAttribute(25, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
                        itemBuilder.AddAttribute(26, "NullText", "Optional, select to change cardholder type");
                        itemBuilder.AddAttribute(27, "TextFieldName", "Description");
                        // The bound value is the selected item's UniqueId. Clearing the box gives
                        // null, and null is sent in the request as "no change", which is why the
                        // prompt says the field is optional.
                        itemBuilder.AddAttribute(28, "ValueFieldName", "UniqueId");
                        itemBuilder.AddAttribute(29, "Value", CardholderType);
                        // The selection is assigned directly to the parameter property, so if the
                        // parent re-renders and passes a different value, it overwrites what the
                        // user picked.
                        itemBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => CardholderType = value));
                        itemBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<int?>>)(() => CardholderType));
                        itemBuilder.CloseComponent();
                    }));
                    layoutBuilder.CloseComponent();

                    layoutBuilder.OpenComponent<DxFormLayoutItem>(33);
                    layoutBuilder.AddAttribute(34, "Caption", "Credential Type:");
                    layoutBuilder.AddAttribute(35, "BeginRow", true);
                    layoutBuilder.AddAttribute(36, "ColSpanMd", 12);
                    layoutBuilder.AddAttribute(37, "ChildContent", (RenderFragment<object>)(context => itemBuilder =>
                    {
                        itemBuilder.OpenComponent<DxComboBox<CredentialType, int?>>(38);
                        itemBuilder.AddAttribute(39, "Data", _credentialTypes);
                        itemBuilder.AddAttribute(40, "AllowUserInput", false);
                        itemBuilder.AddAttribute(41, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
                        itemBuilder.AddAttribute(42, "NullText", "Optional, select to change credential type");
                        itemBuilder.AddAttribute(43, "TextFieldName", "Description");
                        itemBuilder.AddAttribute(44, "ValueFieldName", "UniqueId");
                        itemBuilder.AddAttribute(45, "Value", CredentialType);
                        // Works the same way as the cardholder type box: a null value means the
                        // credential type is left unchanged.
                        itemBuilder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => CredentialType = value));
                        itemBuilder.AddAttribute(47, "ValueExpression", (Expression<Func<int?>>)(() => CredentialType));
                        itemBuilder.CloseComponent();
                    }));
                    layoutBuilder.CloseComponent();

                    // Without a specific credential, Show sets _deactivateAll to true and no
                    // checkbox is rendered, so the user cannot turn it off.
                    if (CredentialUniqueKey.HasValue)
                    {
                        layoutBuilder.OpenComponent<DxFormLayoutItem>(48);
                        layoutBuilder.AddAttribute(49, "Caption", "Deactivate All Credentials:");
                        layoutBuilder.AddAttribute(50, "ChildContent", (RenderFragment<object>)(context => itemBuilder =>
                        {
                            itemBuilder.OpenComponent<DxCheckBox<bool>>(51);
                            itemBuilder.AddAttribute(52, "Checked", _deactivateAll);
                            itemBuilder.AddAttribute(53, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => _deactivateAll = value));
                            itemBuilder.AddAttribute(54, "CheckedExpression", (Expression<Func<bool>>)(() => _deactivateAll));
                            itemBuilder.CloseComponent();
                        }));
                        layoutBuilder.CloseComponent();
                    }
                }));
                bodyBuilder.CloseComponent();
            }));
            modalBuilder.CloseComponent();

            modalBuilder.OpenComponent<BSModalFooter>(56);
            modalBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(footerBuilder =>
            {
                footerBuilder.OpenComponent<BSButton>(58);
                footerBuilder.AddAttribute(59, "Color", BlazorStrap.Color.Danger);
                footerBuilder.AddAttribute(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
                footerBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(62, "Cancel");
                }));
                footerBuilder.CloseComponent();

                footerBuilder.OpenComponent<BSButton>(64);
                footerBuilder.AddAttribute(65, "Color", BlazorStrap.Color.Success);
                footerBuilder.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
                footerBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(68, "Deactivate");
                }));
                footerBuilder.CloseComponent();
            }));
            modalBuilder.CloseComponent();
        }));
        // _modal is only assigned once this component has rendered, so Show and Hide must not be
        // called before the first render.
        builder.AddComponentReferenceCapture(69, value => _modal = (BSModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// LoadingStarted comes before any await so the overlay is already on while the settings are
    /// fetched.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        LoadState.LoadingStarted();
        await base.OnInitializedAsync();

        var settings = await _storage.Retrieve<DataObjects.Settings.Settings>();
        // Only types that allow assignment are offered. An empty result leaves the box with
        // nothing to choose from, and null is then sent.
        _personnelTypes = settings.CardholderTypes.Where(p => p.CanAssign).ToList();
        _credentialTypes = settings.CredentialTypes.Where(p => p.CanAssign).ToList();

        LoadState.LoadingFinished();
    }

    public async Task Show()
    {
        _showing = true;
        _modal.Show();

        // The flag is reset every time the dialog opens, which discards the previous checkbox
        // state. For example, with CredentialUniqueKey null it becomes true; with a key set it
        // becomes false until the user ticks the box.
        _deactivateAll = !CredentialUniqueKey.HasValue;
        
        // Re-renders so the checkbox shows the reset value.
        await InvokeAsync(StateHasChanged);
    }

    public void Hide()
    {
        _showing = false;
        _modal.Hide();
        InvokeAsync(StateHasChanged);
    }
    
    /// <summary>
    /// Sends the current parameter values together with _deactivateAll. A single
    /// CredentialUniqueKey is wrapped in a one-element array, and without one the field is null. On
    /// failure it ends loading and shows the error but leaves the dialog open, so the user can
    /// change their choices and retry. On success it shows a toast, ends loading and hides the
    /// dialog.
    /// </summary>
    public async Task Update()
    {
        LoadState.LoadingStarted();
        var response = await _httpClient.PostJSendAsync($"api/v2/cardholder/{CardholderUniqueKey}/deactivate", new DeactivateCardholder
        {
            CardholderType = CardholderType,
            CredentialType = CredentialType,
            CredentialUniqueKeys = CredentialUniqueKey.HasValue ? new[] { CredentialUniqueKey.Value } : null,
            DeactivateAll = _deactivateAll
        });
        if (response.IsSuccess())
        {
            response.Deserialize<bool>();
            _mixins.DisplayToast("Cardholder deactivated successfully");
        }
        else
        {
            // Loading has to end here before the early return, or the overlay would stay visible.
            LoadState.LoadingFinished();
            _mixins.DisplayError(response);
            return;
        }

        LoadState.LoadingFinished();
        Hide();
    }

    #region Injects

    [Inject]
    private IStorageCaching _storage { get; set; } = default!;
    [Inject]
    private IAlertMixins _mixins { get; set; } = default!;
    [Inject]
    private HttpClient _httpClient { get; set; } = default!;

    #endregion

    /// <summary>
    /// Request body for the deactivate endpoint; it is only ever built in Update.
    /// </summary>
    private class DeactivateCardholder
    {
        public bool DeactivateAll { get; set; }
        public int? CardholderType { get; set; }
        public int? CredentialType { get; set; }
        /// <summary>
        /// Update always sets this property, to a one-element array or to null, so this empty-array
        /// default never reaches the request.
        /// </summary>
        public Guid[]? CredentialUniqueKeys { get; set; } = Array.Empty<Guid>();
    }
}
