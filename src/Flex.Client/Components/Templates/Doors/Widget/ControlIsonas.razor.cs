/*
 * Renders the door control widget for an Isonas door: a card with one button per door action, plus
 * a door-mode button that opens a dropdown menu. Each action first rechecks the user's right. Most
 * actions then ask for confirmation, post to a per-door API endpoint keyed by the tree item's
 * UniqueKey, and report the result in a toast. On initialization the widget loads the door's state
 * flags, which decide which buttons and menu items are enabled and what the decommission button
 * says. Status pushes from the hub later update driver and controller status through UpdateStatus.
 */
using BlazorStrap;

using CurrieTechnologies.Razor.SweetAlert2;

using DevExpress.Blazor;

using Flex.Client.Components.Framework;
using Flex.Client.Components.Server;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Isonas;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;

using Humanizer;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

using Newtonsoft.Json.Linq;

using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Flex.Client.Components.Templates.Doors.Widget;

[Authorize]
[DataTemplate("9:Door", 2, Component = typeof(ControlIsonas), Category = "HardwareTreeItemWidget")]
public class ControlIsonas : WidgetItem, ITemplate, IHardwareStatus
{
	[Inject] private IStorageCaching _storage { get; set; } = null!;
	[Inject] private IJSRuntime Runtime { get; set; } = null!;
	[Inject] private IAlertMixins Mixins { get; set; } = null!;
	[Inject] private HttpClient HttpClient { get; set; } = null!;
	[Inject] private ILogger<Control> Logger { get; set; } = null!;

	/*	Privileges	*/
	[CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;
	[CascadingParameter] public SystemHub SystemHub { get; set; } = null!;
	[CascadingParameter] public Flex.Client.DataObjects.Privileges.UserInfo? UserInfo { get; set; } = null;

	/// <summary>
	/// Returns the base button classes, plus "disabled" when there is no user info or the user
	/// lacks the mode right, so the mode menu trigger looks inactive without the right.
	/// </summary>
	private string DoorModeClass => BlazorComponentUtilities.CssBuilder.Default("btn btn-secondary")
	.AddClass("disabled", () => UserInfo is null || !UserInfo[Flex.Client.DataObjects.Privileges.UserRights.AllowCtrlAcmMode])
	.Build();

	/// <summary>
	/// Each of these rights is true only when the indexer returns a non-null value whose AsBool is
	/// true; a missing UserInfo or a missing entry counts as no right.
	/// </summary>
	private bool HasConfirmDoorRight => UserInfo?[Flex.Client.DataObjects.Privileges.UserRights.IsonasConfirmDoor] is { } access && access.AsBool();
	private bool HasUploadFirmwareRight => UserInfo?[Flex.Client.DataObjects.Privileges.UserRights.IsonasUploadFirmware] is { } access && access.AsBool();
	private bool HasDoorDecommissionRight => UserInfo?[Flex.Client.DataObjects.Privileges.UserRights.AllowDoorDeCommissioning] is { } access && access.AsBool();
	private bool HasRebootRight => UserInfo?[Flex.Client.DataObjects.Privileges.UserRights.ALLOWRESET] is { } access && access.AsBool();
	private bool HasDoorAuditRight => UserInfo?[Flex.Client.DataObjects.Privileges.UserRights.AllowDoorAuditing] is { } access && access.AsBool();

	[Parameter] public object? DataContext { get; set; }
	/// <summary>
	/// Cast of the untyped DataContext; every endpoint URL is built from this item's UniqueKey, and
	/// UpdateStatus matches statuses by its Index.
	/// </summary>
	public HardwareTreeItem Data => (DataContext as HardwareTreeItem)!;

	/// <summary>
	/// Captured from the rendered mode button so the tippy dropdown can be attached after the first
	/// render and hidden again when a mode is picked.
	/// </summary>
	private ElementReference DoorModeButton { get; set; }

	/// <summary>
	/// Builds two siblings: the grid card, and a hidden dropdown menu with the id
	/// "control-door-menu-template". The mode button's data-template attribute names that id, so
	/// the menu is rendered once and reused as the popup content.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MuuriGridItem>(0);
		builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
		builder.AddAttribute(2, "Id", "DoorControlWidget");
		builder.AddAttribute(3, "Title", "Control");
		builder.AddAttribute(4, "Buttons", (RenderFragment)RenderDoorModeButton);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderActionButtons);
		builder.CloseComponent();

		builder.OpenComponent<BSDropdownMenu>(6);
		builder.AddAttribute(7, "id", "control-door-menu-template");
		builder.AddAttribute(8, "style", "display: none;");
		builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderDoorModeMenu);
		builder.CloseComponent();
	}

	/// <summary>
	/// The data-tippy-* attributes carry the popup placement, trigger and theme for
	/// TippyByTemplate, which OnAfterRenderAsync calls on this element.
	/// </summary>
	private void RenderDoorModeButton(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "button");
		builder.AddAttribute(1, "class", DoorModeClass);
		builder.AddAttribute(2, "data-template", "control-door-menu-template");
		builder.AddAttribute(3, "data-tippy-placement", "bottom-start");
		builder.AddAttribute(4, "data-tippy-arrow", "false");
		builder.AddAttribute(5, "data-tippy-trigger", "click");
		builder.AddAttribute(6, "data-tippy-theme", "light");
		builder.AddElementReferenceCapture(7, element => DoorModeButton = element);
		builder.AddMarkupContent(8, "<i class=\"fas fa-door-open\"></i><i class=\"fas fa-caret-down ml-1\"></i>");
		builder.CloseElement();
	}

	private void RenderActionButtons(RenderTreeBuilder builder)
	{
		// Confirm Door is also disabled once the loaded state says the door is confirmed. The
		// decommission button requests the opposite of the current flag. Its label comes from
		// DecommissionDisplayText, which stays null until the state load succeeds, so the label
		// then shows only " Door".
		RenderActionButton(builder, 0, UserInfo is null || !UserInfo[Flex.Client.DataObjects.Privileges.UserRights.AllowCtrlAcmUnlock], MomentarilyUnlock, "Momentary Unlock");
		RenderActionButton(builder, 1, !HasConfirmDoorRight || _confirmed, ConfirmDoor, "Confirm Door");
		RenderActionButton(builder, 2, !HasDoorAuditRight, AuditDoor, "Audit Door");
		RenderActionButton(builder, 3, !HasDoorDecommissionRight, () => DecommissionDoor(!_decommission), $"{DecommissionDisplayText} Door");
		RenderActionButton(builder, 4, !HasRebootRight, RebootController, "Reboot Controller");
		RenderActionButton(builder, 5, !HasUploadFirmwareRight, UpgradeFirmware, "Upgrade to Latest Firmware");
	}

	/// <summary>
	/// Each button sits in its own region, so every call can reuse sequence numbers from 0 without
	/// clashing with sibling buttons in the diff.
	/// </summary>
	private void RenderActionButton(RenderTreeBuilder builder, int region, bool disabled, Func<Task> onClick, string text)
	{
		builder.OpenRegion(region);
		builder.OpenComponent<DxFormLayout>(0);
		builder.AddAttribute(1, "CaptionPosition", CaptionPosition.Horizontal);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
		{
			layout.OpenComponent<DxFormLayoutItem>(0);
			layout.AddAttribute(1, "ColSpanMd", 12);
			layout.AddAttribute(2, "Template", (RenderFragment<object>)(context => item =>
			{
				item.OpenComponent<BSButton>(0);
				item.AddAttribute(1, "IsDisabled", disabled);
				item.AddAttribute(2, "Size", BlazorStrap.Size.Small);
				item.AddAttribute(3, "Color", BlazorStrap.Color.Danger);
				item.AddAttribute(4, "Class", "mt-2 btn-block");
				// The click callback is created with this component as receiver, so the component
				// re-renders after the handler's task completes.
				item.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
				item.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
				item.CloseComponent();
			}));
			layout.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private void RenderDoorModeMenu(RenderTreeBuilder builder)
	{
		// Each item's mode string is the enum member's name. ChangeDoorMode camelizes it before
		// posting, so CredentialOrPin is sent as "credentialOrPin".
		RenderDoorModeItem(builder, 0, false, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.Lock.ToString(), "Lock");
		RenderDoorModeItem(builder, 1, false, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.Unlock.ToString(), "Unlocked");
		RenderDoorModeItem(builder, 2, false, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.CredentialOnly.ToString(), "Card Only");
		// Card or Pin is enabled only when the loaded state reports CardOrPin support. Lock,
		// Unlock, Card Only and the lock-down items are always enabled in the menu itself.
		RenderDoorModeItem(builder, 3, !_cardOrPin, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.CredentialOrPin.ToString(), "Card or Pin");
		RenderDoorModeItem(builder, 4, false, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.LockDown.ToString(), "Lock Down");
		RenderDoorModeItem(builder, 5, false, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.DoorMode.RemoveLockDown.ToString(), "Remove Lock Down");

		builder.OpenRegion(6);
		builder.OpenComponent<BSDropdownItem>(0);
		builder.AddAttribute(1, "IsDivider", true);
		builder.CloseComponent();
		builder.CloseRegion();

		// Both AutoUnlock items are enabled only when the state's AutoUnlock flag is true, and
		// both first-card items only when FirstCardUnlock is true. Neither pair tracks which
		// setting is currently active.
		RenderDoorModeItem(builder, 7, !_autoUnlock, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.AutoUnlock.Disable.ToString(), "Disable AutoUnlock");
		RenderDoorModeItem(builder, 8, !_autoUnlock, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.AutoUnlock.Enable.ToString(), "Enable AutoUnlock");
		RenderDoorModeItem(builder, 9, !_firstCardUnlock, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.AutoUnlock.DisableFirstCardUnlock.ToString(), "Disable First Card Unlock");
		RenderDoorModeItem(builder, 10, !_firstCardUnlock, Flex.Client.DataObjects.Hardware.Isonas.Enumerations.AutoUnlock.EnableFirstCardUnlock.ToString(), "Enable First Card Unlock");
	}

	/// <summary>
	/// The mode string is captured per item by the lambda, so each menu entry posts its own value.
	/// </summary>
	private void RenderDoorModeItem(RenderTreeBuilder builder, int region, bool disabled, string mode, string text)
	{
		builder.OpenRegion(region);
		builder.OpenComponent<BSDropdownItem>(0);
		builder.AddAttribute(1, "IsDisabled", disabled);
		builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeDoorMode(mode)));
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private async Task ChangeDoorMode(string mode)
	{
		// The menu can still be opened even though the button only carries a "disabled" class, so
		// the mode right is checked again here before anything is sent.
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.AllowCtrlAcmMode])
			return;

		// Closes the popup before the request so the menu does not stay open while awaiting the
		// server.
		await DoorModeButton.TippyHide(Runtime);

		var URL = $"/api/v2/hardware/door/{Data.UniqueKey}/mode";
		// Camelize turns the PascalCase enum name into camelCase; the ?? "" means the body is
		// never null.
		var response = await HttpClient.PostJSendAsync(URL, mode.Camelize() ?? "");

		if (response.IsSuccess())
			Mixins.DisplayToast("Door mode changed successfully", null, SweetAlertIcon.Success);
		else
			Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n{response.Message}", SweetAlertIcon.Warning);
	}

	private async Task MomentarilyUnlock()
	{
		// Momentary unlock is the only button action that posts without a confirmation dialog, and
		// it sends no body.
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.AllowCtrlAcmUnlock])
			return;
		var URL = $"/api/v2/hardware/door/{Data.UniqueKey}/momentaryunlock";
		var response = await HttpClient.PostJSendAsync(URL, null);

		if (response.IsSuccess())
			Mixins.DisplayToast("Door momentarily unlocked successfully", null, SweetAlertIcon.Success);
		else
			Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);
	}

	private async Task ConfirmDoor()
	{
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.IsonasConfirmDoor])
			return;

		// Nothing is posted unless the dialog returns a confirmation; cancelling leaves the door
		// untouched and shows no toast.
		if (await ConfirmAction("Are you sure you want to Confirm this door?"))
		{
			var URL = $"/api/v2/hardware/isonas/door/{Data.UniqueKey}/confirm";
			var response = await HttpClient.PostJSendAsync(URL, null);

			if (response.IsSuccess())
				Mixins.DisplayToast("Door confirmed successfully", null, SweetAlertIcon.Success);
			else
				Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);
		}
	}

	private async Task AuditDoor()
	{
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.AllowDoorAuditing])
			return;

		if (await ConfirmAction("Are you sure you want to Audit this door?"))
		{
			var URL = $"/api/v2/hardware/isonas/door/{Data.UniqueKey}/audit";
			var response = await HttpClient.PostJSendAsync(URL, null);

			if (response.IsSuccess())
				Mixins.DisplayToast("Door audit successfull", null, SweetAlertIcon.Success);
			else
				Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);
		}
	}

	private string DecommissionDisplayText { get; set; } = null!;

	/// <summary>
	/// Yields the label for the next toggle action. A decommissioned door offers "commission", and
	/// any other door offers "De-commission".
	/// </summary>
	private string GetDecommissionDescription()
	{
		if (_decommission)
			return "commission";
		return "De-commission";
	}

	private async Task DecommissionDoor(bool decommission)
	{
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.AllowDoorDeCommissioning])
			return;

		// The prompt uses the label computed before the call, which describes the action being
		// requested.
		if (await ConfirmAction($"Are you sure you want to {DecommissionDisplayText} this door?"))
		{
			var URL = $"/api/v2/hardware/isonas/door/{Data.UniqueKey}/decommission";
			// The body is the desired flag, not the current one, because the button passes
			// !_decommission.
			var response = await HttpClient.PostJSendAsync(URL, decommission);

			if (response.IsSuccess())
			{
				// The toast is shown before the flag is refreshed, so it names the action just
				// performed.
				Mixins.DisplayToast($"Door {DecommissionDisplayText} successfully", null, SweetAlertIcon.Success);
				// The server's reply is taken as the new state, falling back to false if it cannot
				// be read. The label is then recomputed: if true comes back, the button next reads
				// "commission Door".
				_decommission = response.Deserialize(false);
				DecommissionDisplayText = GetDecommissionDescription();
			}
			else
				Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);

			// Runs after both success and failure, so the button label and any state change are
			// redrawn.
			await InvokeAsync(StateHasChanged);
		}
	}

	private async Task RebootController()
	{
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.ALLOWRESET])
			return;

		if (await ConfirmAction("Are you sure you want to Reboot this door?"))
		{
			var URL = $"/api/v2/hardware/isonas/door/{Data.UniqueKey}/reboot";
			var response = await HttpClient.PostJSendAsync(URL, null);

			if (response.IsSuccess())
				Mixins.DisplayToast("Door Rebooted successfully", null, SweetAlertIcon.Success);
			else
				Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);
		}
	}

	private async Task UpgradeFirmware()
	{
		if (!UserInfo![Flex.Client.DataObjects.Privileges.UserRights.IsonasUploadFirmware])
			return;

		if (await ConfirmAction("Are you sure you want to upgrade the firmware on this reader/controller?"))
		{
			var URL = $"/api/v2/hardware/isonas/door/{Data.UniqueKey}/updatefirmware";
			var response = await HttpClient.PostJSendAsync(URL, null);

			if (response.IsSuccess())
				Mixins.DisplayToast("Door firmware upgraded successfully", null, SweetAlertIcon.Success);
			else
				Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", SweetAlertIcon.Warning);
		}
	}

	/// <summary>
	/// Shows a SweetAlert warning dialog with a Cancel button. Only a result value of "true" counts
	/// as confirmation; cancelling or dismissing returns false.
	/// </summary>
	private async Task<bool> ConfirmAction(string message)
	{
		var result = await Mixins.Service.FireAsync(new SweetAlertOptions
		{
			Title = "FusionX",
			Text = message,
			Icon = SweetAlertIcon.Warning,
			ShowCancelButton = true
		});
		if (result.Value! != "true")
			return false;
		return true;
	}

	/// <summary>
	/// The tippy popup is bound once, after the first render, because DoorModeButton holds no
	/// element reference until the button has been rendered.
	/// </summary>
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (!firstRender)
			return;
		await DoorModeButton.TippyByTemplate(Runtime);
	}

	/// <summary>
	/// Door capability and state flags loaded in OnInitializedAsync. They stay false if that load
	/// fails, which leaves Card or Pin and all auto-unlock items disabled and Confirm Door enabled.
	/// </summary>
	private bool _firstCardUnlock { get; set; }
	private bool _autoUnlock { get; set; }
	private bool _cardOrPin { get; set; }
	private bool _confirmed { get; set; }
	private bool _decommission { get; set; }

	[Parameter]
	public Flex.Client.DataObjects.Hardware.Status HardwareStatus { get; set; } = null!;

	/// <summary>
	/// True only when a status is present and its "online" entry resolves to true; a null status or
	/// a missing or null value gives false.
	/// </summary>
	private bool DoorOnline => HardwareStatus?["online"].WithDefault<bool?>(default) is true;
	private bool DriverOnline { get; set; }

	/// <summary>
	/// The door state and the driver status come from separate sources: the state is fetched over
	/// HTTP, and the driver status is taken from the hub's cached statuses.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		var response = await HttpClient.GetJsendAsync($"/ui/isonas/{Data!.UniqueKey}/state");
		if (response.IsSuccess())
		{
			// The five flags are copied from the response, and the decommission label is derived
			// from them in the same step so the two stay consistent.
			IsonasControlState controlState = response.Deserialize<IsonasControlState>()!;
			_decommission = controlState.Decommission;
			_confirmed = controlState.Confirm;
			_cardOrPin = controlState.CardOrPin;
			_autoUnlock = controlState.AutoUnlock;
			_firstCardUnlock = controlState.FirstCardUnlock;

			DecommissionDisplayText = GetDecommissionDescription();
		}

		//get the status of the driver 
		var DriverStatus = SystemHub.Statuses.Values.FirstOrDefault(p => p.Type == "9:Driver");
		DriverOnline = DriverStatus is not null ? DriverStatus["online"].WithDefault<bool>(default) : false;
	}

	/// <summary>
	/// Handles a batch of pushed statuses. The driver flag changes only when the batch holds a
	/// driver status. The result is true when the batch holds this item's controller status,
	/// matched by Index, or else when it holds a driver status, and false otherwise.
	/// </summary>
	public override bool UpdateStatus(Flex.Client.DataObjects.Hardware.Status[] status)
	{
		//get the status of the driver 
		var DriverStatus = status.FirstOrDefault(p => p.Type == "9:Driver");
		if (DriverStatus is not null)
			DriverOnline = DriverStatus["online"].WithDefault<bool>(default);

		//get the status of the reader or controller
		var ControllerStatus = status.FirstOrDefault(s => s.Index == Data.Index);
		// When no controller status matches, the method returns without requesting a re-render,
		// even if DriverOnline was just updated.
		if (ControllerStatus is null) return DriverStatus is not null;
		HardwareStatus = ControllerStatus;

		// The re-render is queued on the component's dispatcher without awaiting, since this
		// method is synchronous.
		InvokeAsync(StateHasChanged);
		return true;
	}
}
