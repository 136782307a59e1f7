/*
 * Renders a modal dialog for editing one credential's Mitsubishi destination-dispatch elevator
 * settings: passenger type, front or rear floor side, and default floor. Show opens the modal and
 * fetches the profile by the credential's unique key. The first successful fetch is cached in
 * _currentProfile and edit tracking starts on it. The form controls write straight into that
 * cached profile. SaveChanges sends it back with a PUT only when it has changes, and CancelEdit
 * reverts it. Every method relies on _modal, which is captured during rendering, so the component
 * must have rendered before Show is called.
 */
using System.Net.Http;
using Flex.ChangeTracking;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Hardware.Mitsubishi;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using BlazorStrap;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Authorization;
using Flex.Client.Components.Shared;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class MitsubishiElevatorFlags : LoadableComponent
{
    #region Injected Services

    [Inject]
    private IStorageCaching Storage { get; set; } = null!;

    [Inject]
    private IAlertMixins Mixins { get; set; } = null!;

    [Inject]
    private ILogger<MitsubishiElevatorFlags> Logger { get; set; } = null!;

    [Inject]
    private HttpClient HttpClient { get; set; } = null!;
    #endregion

    #region Parameters
    [Parameter]
    public Credential Data { get; set; } = null!;
    #endregion

    #region Privates
    /// <summary>
    /// The combo box lists these pairs in this order, showing each Key as its text and binding each
    /// Value to the profile's Passenger.
    /// </summary>
    private readonly KeyValuePair<string, Passenger>[] _passengers =
    {
        new("Normal", Passenger.Normal),
        new("Handicapped", Passenger.Handicapped),
        new("VIP", Passenger.Vip),
        new("Management", Passenger.Management)
    };

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree, so it is usable only after the first
    /// render.
    /// </summary>
    private BSModal _modal = null!;
    /// <summary>
    /// Null until a fetch in Show succeeds; after that it is reused, so reopening the dialog does
    /// not fetch again.
    /// </summary>
    private CredentialProfile? _currentProfile;
    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals because Blazor diffs the render tree by them; each
        // call site needs its own unchanging number.
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "IsCentered", true);
        builder.AddAttribute(2, "Size", Size.Large);
        builder.AddAttribute(3, "IgnoreEscape", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<Loading>(5);
            modal.AddAttribute(6, "LoadStateProvider", LoadStateProvider);
            modal.CloseComponent();

            modal.OpenComponent<BSModalHeader>(8);
            modal.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _modal.Hide()));
            modal.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
            {
                header.AddContent(11, "Mitsubishi Elevator Flags For Card: ");
                header.AddContent(12, Data.CardNumber);
            }));
            modal.CloseComponent();

            modal.OpenComponent<BSModalBody>(14);
            modal.AddAttribute(15, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenComponent<DxFormLayout>(16);
                // The DxFormLayout is bound to the profile object, which may be null before
                // loading.
                body.AddAttribute(17, "Data", (object?)_currentProfile);
                body.AddAttribute(18, "ChildContent", (RenderFragment)(layout =>
                {
                    // Before a successful fetch the layout renders no fields, which leaves only
                    // the loading indicator and the header. If the fetch failed, the profile stays
                    // null and the next Show tries again.
                    if (_currentProfile is null)
                        return;

                    layout.OpenComponent<DxFormLayoutGroup>(19);
                    layout.AddAttribute(20, "Caption", "Destination Dispatch Elevator Flags");
                    layout.AddAttribute(21, "ColSpanMd", 12);
                    layout.AddAttribute(22, "ChildContent", (RenderFragment)(group =>
                    {
                        group.OpenComponent<DxComboBox<KeyValuePair<string, Passenger>, Passenger>>(23);
                        group.AddAttribute(24, "CssClass", "w-100");
                        group.AddAttribute(25, "Data", _passengers);
                        group.AddAttribute(26, "TextFieldName", "Key");
                        group.AddAttribute(27, "ValueFieldName", "Value");
                        // The null-forgiving operators in these closures hold because the guard
                        // above returns before any field is built when the profile is null.
                        group.AddAttribute(28, "Value", _currentProfile!.Passenger);
                        group.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<Passenger>(this, value => _currentProfile!.Passenger = value));
                        // Blazor's bind pattern supplies a ValueExpression alongside Value and
                        // ValueChanged so the editor can identify the bound field.
                        group.AddAttribute(30, "ValueExpression", (System.Linq.Expressions.Expression<Func<Passenger>>)(() => _currentProfile!.Passenger));
                        group.CloseComponent();
                    }));
                    layout.CloseComponent();

                    layout.OpenComponent<DxFormLayoutItem>(32);
                    layout.AddAttribute(33, "ColSpanMd", 6);
                    // DxFormLayoutItem takes a templated child fragment; its context argument is
                    // not used here.
                    layout.AddAttribute(34, "ChildContent", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<Toggle<FloorSide>>(35);
                        item.AddAttribute(36, "CssClass", "w-100");
                        item.AddAttribute(37, "OnText", "Front");
                        item.AddAttribute(38, "OffText", "Rear");
                        item.AddAttribute(39, "OnValue", FloorSide.Front);
                        item.AddAttribute(40, "OffValue", FloorSide.Rear);
                        item.AddAttribute(41, "Value", _currentProfile!.FloorSide);
                        // Unlike the EventCallbacks used elsewhere, a plain Action does not make
                        // Blazor re-render this component after the toggle changes.
                        item.AddAttribute(42, "ValueChanged", new Action<FloorSide>(value => _currentProfile!.FloorSide = value));
                        item.CloseComponent();
                    }));
                    layout.CloseComponent();

                    layout.OpenComponent<DxFormLayoutItem>(44);
                    layout.AddAttribute(45, "Caption", "Default Floor:");
                    layout.AddAttribute(46, "ColSpanMd", 6);
                    layout.AddAttribute(47, "ChildContent", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<DxSpinEdit<int>>(48);
                        // Together with MinValue, this allows default floors from 0 to 128
                        // inclusive.
                        item.AddAttribute(49, "MaxValue", 128);
                        item.AddAttribute(50, "MinValue", 0);
                        item.AddAttribute(51, "Value", _currentProfile!.DefaultFloor);
                        item.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _currentProfile!.DefaultFloor = value));
                        item.AddAttribute(53, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => _currentProfile!.DefaultFloor));
                        item.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                body.CloseComponent();
            }));
            modal.CloseComponent();

            modal.OpenComponent<BSModalFooter>(55);
            modal.AddAttribute(56, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<BSButton>(57);
                footer.AddAttribute(58, "Color", Color.Danger);
                footer.AddAttribute(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
                footer.AddAttribute(60, "ChildContent", (RenderFragment)(button => button.AddContent(61, "Save")));
                footer.CloseComponent();

                footer.OpenComponent<BSButton>(63);
                footer.AddAttribute(64, "Color", Color.Secondary);
                footer.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    _modal.Hide();
                    // Hides the modal, then reverts the profile to the snapshot taken by BeginEdit
                    // in Show.
                    CancelEdit();
                }));
                footer.AddAttribute(66, "ChildContent", (RenderFragment)(button => button.AddContent(67, "Cancel")));
                footer.CloseComponent();
            }));
            modal.CloseComponent();
        }));
        // Stores the rendered BSModal instance so Show, Save and the button handlers can open and
        // close it.
        builder.AddComponentReferenceCapture(68, value => _modal = (BSModal)value);
        builder.CloseComponent();
    }

    #endregion

    #region Lifetime Overloads

    private void Save()
    {
        _modal.Hide();
    }

    /// <summary>
    /// The modal opens before loading begins so the Loading component is visible during the
    /// request. LoadingFinished runs whether or not a profile was obtained.
    /// </summary>
    public async Task Show()
    {
        _modal.Show();

        LoadState.LoadingStarted();

        if (_currentProfile is null)
        {
            // The URL is built from Data.UniqueKey, so Data must be set before Show is called.
            var response = await HttpClient.GetJsendAsync($"/api/v2/credential/{Data.UniqueKey}/mitsubishi");
            if (response.IsSuccess())
            {
                _currentProfile = response.Deserialize<CredentialProfile>();
                // BeginEdit starts change tracking so CancelEdit can roll back and SaveChanges can
                // read EditState. This happens only once, right after the profile is deserialized.
                _currentProfile!.BeginEdit();
            }
        }

        LoadState.LoadingFinished();
    }

    public void CancelEdit()
    {
        // Does nothing if no profile has been loaded.
        _currentProfile?.CancelEdit();
    }

    public async Task SaveChanges()
    {
        // Returns without a request or loading indicator when nothing has been loaded or nothing
        // has changed since editing began.
        if (_currentProfile is null || _currentProfile.EditState == EditState.Unchanged)
            return;

        LoadState.LoadingStarted();
        // Sends the whole profile object, not only the changed fields, to the same endpoint that
        // Show reads from.
        var response = await HttpClient.PutJSendAsync($"/api/v2/credential/{Data.UniqueKey}/mitsubishi", _currentProfile);
        if (response.IsSuccess())
        {
            // On success the edits are accepted into the tracked state. On failure they stay
            // pending and the response is shown as an error, so a later call can send them again.
            _currentProfile.AcceptChanges();
        }
        else
        {
            Mixins.DisplayError(response);
        }
        LoadState.LoadingFinished();
    }

    #endregion

}
