/*
 * A Blazor widget for a door in the hardware tree that lets a user mask forced or held alarms, set
 * or cancel the door mode, momentarily unlock the door, or open a temporary override modal. Each
 * action first checks a right in the cascaded UserInfo, then posts to a door API path built from
 * the item's UniqueKey, and reports the JSend result as a toast. After the first render, a tooltip
 * is attached to the door mode button through JS interop. UpdateStatus picks this door's entry out
 * of a batch of statuses and schedules a re-render.
 */
using System.Net.Http.Json;
using Blazored.FluentValidation;
using BlazorComponentUtilities;
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Flex.Client.Components.Hardware.Mercury;
using Flex.Client.DataObjects.Privileges;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Flex.Client.Components.Templates.Doors.Widget;

[Authorize]
[DataTemplate("0:Door", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
public partial class Control : WidgetItem, ITemplate, IHardwareStatus
{
    [Parameter] public object DataContext { get; set; }
    [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }
    [CascadingParameter] public UserInfo UserInfo { get; set; }

    /// <summary>
    /// Uses an as cast, so this is null when DataContext holds any other type.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    [Inject] IJSRuntime Runtime { get; set; }
    [Inject] IAlertMixins Mixins { get; set; }
    [Inject] HttpClient HttpClient { get; set; }
    [Inject] ILogger<Control> Logger { get; set; }

    ElementReference DoorModeButton { get; set; }

    string DoorModeClass
    {
        get
        {
            var cb = CssBuilder.Default("btn btn-secondary");

            // The button is marked disabled when there is no user info or the user lacks the mode
            // right; the cast expects the indexer to return a boxed bool.
            cb.AddClass("disabled", () => UserInfo == null || !(bool)UserInfo[UserRights.AllowCtrlAcmMode]);

            return cb.Build();
        }
    }

    enum DoorAlarm
    {
        Forced,
        Held
    }

    /// <summary>
    /// The nullable mask value is posted as the request body unchanged.
    /// </summary>
    async Task DoorMask(DoorAlarm alarm, bool? mask)
    {
        var right = alarm == DoorAlarm.Forced ? UserRights.AllowCtrlAcmForce : UserRights.AllowCtrlAcmHeld;

        if (UserInfo == null || !(bool)UserInfo[right]) return;
        // The alarm name is lower-cased into the path, so Forced gives ".../mask/forced" and Held
        // gives ".../mask/held".
        var api = $"/api/v2/hardware/door/{Data.UniqueKey}/mask/{alarm.ToString().Humanize(LetterCasing.LowerCase)}";

        JSendResponse response = await HttpClient.PostJSendAsync(api, mask);

        if (response.IsSuccess())
        {
            Mixins.DisplayToast("Door mask changed successfully", icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", icon: SweetAlertIcon.Warning);
        }
    }

    async Task CancelOverrideMode()
    {
        if (!(bool)UserInfo[UserRights.AllowCtrlAcmMode]) return;

        var api = $"/api/v2/hardware/door/{Data.UniqueKey}/overridemode";

        // Cancelling is sent as a request for DoorMode.Disable with a zero duration.
        var payload = new OverrideModeOptions { DoorMode = DoorMode.Disable, Duration = 0 };

        JSendResponse response = await HttpClient.PostJSendAsync(api, payload);

        if (response.IsSuccess())
        {
            Mixins.DisplayToast("Door momentarily unlocked successfully", icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", icon: SweetAlertIcon.Warning);
        }
    }

    async Task ChangeDoorMode(DoorMode mode)
    {
        if (!(bool)UserInfo[UserRights.AllowCtrlAcmMode]) return;

        // Hides the mode button's tooltip before the request is made.
        await DoorModeButton.TippyHide(Runtime);

        var api = $"/api/v2/hardware/door/{Data.UniqueKey}/mode";

        // The body is the enum name with its first letter lower-cased, so the server receives a
        // string rather than the numeric value.
        JSendResponse response = await HttpClient.PostJSendAsync(api, mode.ToString().Camelize());

        if (response.IsSuccess())
        {
            Mixins.DisplayToast("Door mode changed successfully", icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n{response.Message}", icon: SweetAlertIcon.Warning);
        }
    }

    async Task MomentarilyUnlock()
    {
        if (!(bool)UserInfo[UserRights.AllowCtrlAcmUnlock]) return;

        var api = $"/api/v2/hardware/door/{Data.UniqueKey}/momentaryunlock";

        // This request carries no body.
        JSendResponse response = await HttpClient.PostJSendAsync(api, null);

        if (response.IsSuccess())
        {
            Mixins.DisplayToast("Door momentarily unlocked successfully", icon: SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n {response.Message}", icon: SweetAlertIcon.Warning);
        }
    }

    /// <summary>
    /// Set from the markup's component reference, so it is only usable after the component has
    /// rendered.
    /// </summary>
    TemporaryDoorOverrideModal temporaryDoorOverrideModal;

    void TemporaryOverride()
    {
        if (!(bool)UserInfo[UserRights.AllowCtrlAcmMode]) return;

        temporaryDoorOverrideModal.Show();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The tooltip is set up once; later renders skip this step so it is not attached again.
        if (!firstRender) return;

        await DoorModeButton.TippyByTemplate(Runtime);
    }

    public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
    {
        // Matches on Index and takes the first hit. It returns false when nothing matches, which
        // tells the caller the batch held nothing for this door.
        var stat = status.FirstOrDefault(s => s.Index == Data.Index);

        if (stat is null) return false;

        HardwareStatus = stat;

        // InvokeAsync runs StateHasChanged on the renderer's context; the returned task is not
        // awaited, so true is returned before the re-render happens.
        InvokeAsync(StateHasChanged);

        return true;
    }
}
