/*
 * Shows a modal dialog for editing a credential's Otis destination dispatch settings: six flags
 * bound by property name through a DevExpress form layout, a front/rear floor-side toggle and a
 * default-floor spinner. Show opens the modal, fetches the profile from the credential's otis
 * endpoint only if none is cached yet, and calls BeginEdit on it. The cached _currentProfile is
 * reused on later opens and holds the edits. CancelEdit reverts those edits, and SaveChanges sends
 * the profile back only when its edit state shows changes. LoadState brackets each request so the
 * embedded Loading component can show progress.
 */
using System.Linq.Expressions;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Flex.Client.Components.Shared;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class OtisElevatorFlags : LoadableComponent
{
    [Inject]
    private IStorageCaching Storage { get; set; } = default!;
    
    [Inject]
    private IAlertMixins Mixins { get; set; } = default!;
    
    [Inject]
    private ILogger<OtisElevatorFlags> Logger { get; set; } = default!;

    [Inject]
    private HttpClient HttpClient { get; set; } = default!;

    [Parameter]
    public DataObjects.CardholderDetails.Credential? Data { get; set; }

    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it is unset until the
    /// first render; Show and the button handlers depend on it being set.
    /// </summary>
    private BSModal _modal = default!;
    /// <summary>
    /// Stays null until a fetch succeeds, and then acts as a cache: later Show calls skip the
    /// request and keep any pending edits.
    /// </summary>
    private DataObjects.Hardware.Otis.CredentialProfile? _currentProfile;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "IsCentered", true);
        builder.AddAttribute(2, "Size", BlazorStrap.Size.Large);
        // Escape does not close the dialog, so it closes only through the header and footer click
        // handlers.
        builder.AddAttribute(3, "IgnoreEscape", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(modal =>
        {
            // Placed before the header and body so the progress indicator driven by LoadState sits
            // at the top of the dialog during the fetch and the save.
            modal.OpenComponent<Loading>(5);
            modal.AddAttribute(6, "LoadStateProvider", LoadStateProvider);
            modal.CloseComponent();

            modal.OpenComponent<BSModalHeader>(8);
            modal.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _modal.Hide()));
            modal.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
            {
                header.AddContent(11, "Otis Elevator Flags For Card: ");
                header.AddContent(12, Data.CardNumber);
            }));
            modal.CloseComponent();

            modal.OpenComponent<BSModalBody>(14);
            modal.AddAttribute(15, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenComponent<DxFormLayout>(16);
                // Layout items that set Field resolve that property by name on this object, so the
                // flag items render against the loaded profile.
                body.AddAttribute(17, "Data", (object?)_currentProfile);
                body.AddAttribute(18, "ChildContent", (RenderFragment)(layout =>
                {
                    // Until a profile has loaded, the layout stays empty, which also keeps the
                    // toggle and spinner lambdas below from reading a null profile.
                    if (_currentProfile is null)
                        return;

                    layout.OpenComponent<DxFormLayoutGroup>(19);
                    layout.AddAttribute(20, "Caption", "Destination Dispatch Elevator Flags");
                    layout.AddAttribute(21, "ChildContent", (RenderFragment)(group =>
                    {
                        // Each call uses four consecutive sequence numbers from its start value,
                        // so the starts are spaced five apart: 22 uses 22–25, and 47 uses 47–50,
                        // just below 51.
                        AddFlagItem(group, 22, "Vip", "VIP");
                        AddFlagItem(group, 27, "Vertigo", "Vertigo");
                        AddFlagItem(group, 32, "Vertigo2", "Vertigo 2");
                        AddFlagItem(group, 37, "CartService", "Cart Service");
                        AddFlagItem(group, 42, "SplitGroupOperation", "Split Group Operation");
                        AddFlagItem(group, 47, "CimOverride", "CIM Override");
                    }));
                    layout.CloseComponent();

                    layout.OpenComponent<DxFormLayoutItem>(51);
                    layout.AddAttribute(52, "ColSpanMd", 6);
                    // Item template form: the context argument is ignored and the editor reads and
                    // writes _currentProfile directly.
                    layout.AddAttribute(53, "ChildContent", (RenderFragment<object>)(_ => toggle =>
                    {
                        toggle.OpenComponent<Toggle<FloorSide>>(54);
                        toggle.AddAttribute(55, "Class", "w-100");
                        toggle.AddAttribute(56, "LeftText", "Front");
                        toggle.AddAttribute(57, "RightText", "Rear");
                        toggle.AddAttribute(58, "LeftValue", FloorSide.Front);
                        toggle.AddAttribute(59, "RightValue", FloorSide.Rear);
                        toggle.AddAttribute(60, "Value", _currentProfile.FloorSide);
                        // Writes straight into the tracked profile, so a toggle change counts as
                        // an edit for SaveChanges and can be reverted by CancelEdit.
                        toggle.AddAttribute(61, "ValueChanged", new Action<FloorSide>(value => _currentProfile.FloorSide = value));
                        toggle.CloseComponent();
                    }));
                    layout.CloseComponent();

                    layout.OpenComponent<DxFormLayoutItem>(63);
                    layout.AddAttribute(64, "Caption", "Default Floor:");
                    layout.AddAttribute(65, "ColSpanMd", 6);
                    layout.AddAttribute(66, "ChildContent", (RenderFragment<object>)(_ => spin =>
                    {
                        spin.OpenComponent<DxSpinEdit<int>>(67);
                        // The spinner limits the default floor to the inclusive range 0–128.
                        spin.AddAttribute(68, "MaxValue", 128);
                        spin.AddAttribute(69, "MinValue", 0);
                        spin.AddAttribute(70, "Value", _currentProfile.DefaultFloor);
                        spin.AddAttribute(71, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => _currentProfile.DefaultFloor = value));
                        // Supplies the property expression that Blazor binding pairs with Value
                        // and ValueChanged, so the editor can identify the bound field.
                        spin.AddAttribute(72, "ValueExpression", (Expression<Func<int>>)(() => _currentProfile.DefaultFloor));
                        spin.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                body.CloseComponent();
            }));
            modal.CloseComponent();

            modal.OpenComponent<BSModalFooter>(74);
            modal.AddAttribute(75, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<BSButton>(76);
                footer.AddAttribute(77, "Color", BlazorStrap.Color.Danger);
                footer.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
                footer.AddAttribute(79, "ChildContent", (RenderFragment)(button => button.AddContent(80, "Save")));
                footer.CloseComponent();

                footer.OpenComponent<BSButton>(82);
                footer.AddAttribute(83, "Color", BlazorStrap.Color.Secondary);
                footer.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // Hides the dialog, then reverts uncommitted edits so the next Show displays
                    // the cached profile without them.
                    _modal.Hide();
                    CancelEdit();
                }));
                footer.AddAttribute(85, "ChildContent", (RenderFragment)(button => button.AddContent(86, "Cancel")));
                footer.CloseComponent();
            }));
            modal.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(87, value => _modal = (BSModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one half-width layout item bound by property name. The field string must match a
    /// property on the layout's Data object, and the call uses sequence through sequence+3, so
    /// callers must space their start values at least four apart.
    /// </summary>
    private static void AddFlagItem(RenderTreeBuilder builder, int sequence, string field, string caption)
    {
        builder.OpenComponent<DxFormLayoutItem>(sequence);
        builder.AddAttribute(sequence + 1, "Field", field);
        builder.AddAttribute(sequence + 2, "Caption", caption);
        builder.AddAttribute(sequence + 3, "ColSpanMd", 6);
        builder.CloseComponent();
    }

    private void Save()
    {
        _modal.Hide();
    }

    public async Task Show()
    {
        // The modal opens before the request, so the loading indicator inside it is visible while
        // the fetch runs.
        _modal.Show();

        LoadState.LoadingStarted();
        if (_currentProfile is null)
        {
            var jsendResponse = await HttpClient.GetJsendAsync($"/api/v2/credential/{Data.UniqueKey}/otis");
            // If the request fails, _currentProfile stays null, the form stays empty, and the next
            // Show tries the fetch again.
            if (jsendResponse.IsSuccess())
            {
                _currentProfile = jsendResponse.Deserialize<DataObjects.Hardware.Otis.CredentialProfile>();
                // Starts change tracking on the fresh profile so that CancelEdit and EditState
                // have a baseline to compare against.
                _currentProfile.BeginEdit();
            }
        }
        
        LoadState.LoadingFinished();
    }

    public void CancelEdit()
    {
        _currentProfile?.CancelEdit();
    }

    public async Task SaveChanges()
    {
        // Sends nothing when no profile has loaded or when the edit state reports no changes.
        if(_currentProfile is null || _currentProfile.EditState == ChangeTracking.EditState.Unchanged)
            return;
        
        LoadState.LoadingStarted();
        var response = await HttpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}/otis", _currentProfile);
        if (response.IsSuccess())
        {
            // On success the edits are committed through AcceptChanges. On failure they stay
            // pending and the error is shown, so the user can retry or cancel.
            _currentProfile.AcceptChanges();
        }
        else
        {
            Mixins.DisplayError(response);
        }
            
        LoadState.LoadingFinished();
    }
}
