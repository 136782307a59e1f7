/*
 * Widget for a hardware tree item that sends door commands to the v2 hardware API and shows status
 * pushed to it. Each command posts to a route built from the item's unique key, then shows a
 * success toast, or a warning toast carrying the response message. The door-mode tooltip is
 * attached once after the first render and hidden before a mode change is sent. UpdateStatus picks
 * this item's entry out of a status batch and schedules a re-render.
 */
using System.Threading.Tasks;
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Hardware.Mercury;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Templates.Elevators.Widget
{
    [Authorize]
    [DataTemplate("0:Elevator", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
    [DataTemplate("1:Elevator", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
    public partial class Control : WidgetItem, ITemplate, IHardwareStatus
    {
        #region Properties
        [Parameter] public object DataContext { get; set; }
        [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }
        private TemporaryDoorOverrideModal temporaryDoorOverrideModal;

        /// <summary>
        /// Null when DataContext is not a HardwareTreeItem; the methods below read Data.UniqueKey
        /// or Data.Index without a check, so they need a HardwareTreeItem context.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        [Inject] private IJSRuntime Runtime { get; set; }
        [Inject] private IAlertMixins Mixins { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }
        [Inject] private ILogger<Control> Logger { get; set; }
        
        private ElementReference DoorModeButton { get; set; }

        #endregion

        #region Unlock Methods

        private async Task CancelOverrideMode()
        {
            var route = $"/api/v2/hardware/door/{Data.UniqueKey}/overridemode";

            // Override mode is ended by posting DoorMode.Disable with a zero Duration to the same
            // overridemode route.
            var response = await HttpClient.PostJSendAsync(route, new OverrideModeOptions { DoorMode = DoorMode.Disable, Duration = 0 });

            if (response.IsSuccess())
                Mixins.DisplayToast("Door momentarily unlocked successfully", icon: SweetAlertIcon.Success);
            else
                Mixins.DisplayToast("Oops...", $"Something went wrong\r\n {response.Message}", SweetAlertIcon.Warning);
        }

        private async Task ChangeDoorMode(DoorMode mode)
        {
            // The tooltip attached in OnAfterRenderAsync is hidden before the request is awaited.
            await DoorModeButton.TippyHide(Runtime);

            var route = $"/api/v2/hardware/door/{Data.UniqueKey}/mode";
            // The enum name is camelized for the body, so DoorMode.Disable is sent as "disable".
            var response = await HttpClient.PostJSendAsync(route, mode.ToString().Camelize() ?? "");

            if (response.IsSuccess())
                Mixins.DisplayToast("Door mode changed successfully", icon: SweetAlertIcon.Success);
            else
                Mixins.DisplayToast("Oops...", $"Something went wrong!\r\n{response.Message}", SweetAlertIcon.Warning);
        }

        private async Task PulseFloor()
        {
            var route = $"/api/v2/hardware/door/{Data.UniqueKey}/momentaryunlock";
            // The momentary unlock carries no request body; the route alone selects the action.
            var response = await HttpClient.PostJSendAsync(route, null);

            if (response.IsSuccess())
                Mixins.DisplayToast("Door momentarily unlocked successfully", icon: SweetAlertIcon.Success);
            else
                Mixins.DisplayToast("Oops...", $"Something went wrong\r\n {response.Message}", SweetAlertIcon.Warning);
        }

        private void TemporaryOverride()
        {
            // The modal field is not assigned in this code, so it must be set before this runs.
            temporaryDoorOverrideModal.Show();
        }
        #endregion
        #region Render Methods

        
        #region Lifecycle Methods

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Attaching only on the first render keeps the tooltip from being bound again on every
            // later render.
            if (!firstRender)
                return;
            
            await DoorModeButton.TippyByTemplate(Runtime);
        }

        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
        {
            // Only the first status whose Index matches this item is used; returning false tells
            // the caller nothing here changed.
            var item = status.FirstOrDefault(s => s.Index == Data.Index);

            if (item is null)
                return false;

            HardwareStatus = item;
            // InvokeAsync marshals the re-render onto the renderer's context; it is not awaited,
            // so true returns before the render completes.
            InvokeAsync(StateHasChanged);
            return true;
        }
        #endregion
        #endregion
    }
}
