/*
 * Renders a grid card with three large buttons that send commands for the hardware tree item
 * passed in as DataContext. Each click posts to an endpoint built from the item's UniqueKey and
 * reports the result as a toast: a success message, or a warning that carries the response
 * message. The two firmware actions first ask for confirmation in a SweetAlert dialog, while the
 * status refresh posts straight away. On initialization the component renders and then starts a
 * status refresh without awaiting it.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Components.Templates.Doors.Widget
{
    [Authorize]
    [DataTemplate("13:Gateway", 2, Component = typeof(ControlEngageGateway), Category = "HardwareTreeItemWidget")]
    public class ControlEngageGateway : WidgetItem, ITemplate
    {
        [Parameter]
        public object DataContext { get; set; }

        [Inject]
        private IJSRuntime Runtime { get; set; }

        [CascadingParameter]
        public UserInfo UserInfo { get; set; }

        [Inject]
        private IAlertMixins Mixins { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// Null when DataContext is not a HardwareTreeItem, and every action reads Data.UniqueKey,
        /// so the component needs a HardwareTreeItem context.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        [Inject]
        private ILogger<Control> Logger { get; set; }

        /// <summary>
        /// Each RenderActionButton call is wrapped in its own region so its sequence numbers, which
        /// restart at 0, do not clash with the outer numbers 0 to 9.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MuuriGridItem>(0);
            builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            builder.AddAttribute(2, "Id", "DoorControlWidget");
            builder.AddAttribute(3, "Title", "Control");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenRegion(5);
                RenderActionButton(content, "Update Gateway Firmware", UpgradeGatewayFirmware);
                content.CloseRegion();
                // Adds a line break and indentation as whitespace between adjacent buttons.
                content.AddMarkupContent(6, "\r\n        ");
                content.OpenRegion(7);
                RenderActionButton(content, "Update Lock(s) Firmware", UpgradeLockFirmware);
                content.CloseRegion();
                content.AddMarkupContent(8, "\r\n        ");
                content.OpenRegion(9);
                RenderActionButton(content, "Refresh Status", RefreshSiteStatus);
                content.CloseRegion();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one button in a vertical DxFormLayout with a single full-width item (ColSpanMd
        /// 12), so each button fills its own row.
        /// </summary>
        private void RenderActionButton(RenderTreeBuilder builder, string text, Func<Task> action)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "CaptionPosition", CaptionPosition.Vertical);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutItem>(3);
                layout.AddAttribute(4, "ColSpanMd", 12);
                layout.AddAttribute(5, "Template", (RenderFragment<object>)(context => item =>
                {
                    item.OpenComponent<BSButton>(6);
                    item.AddAttribute(7, "Size", Size.Large);
                    item.AddAttribute(8, "Color", Color.Danger);
                    item.AddAttribute(9, "Class", "mt-2 btn-block");
                    // The mouse event arguments are discarded. Because the callback's receiver is
                    // this component, the component re-renders after the returned task completes.
                    item.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, action));
                    item.AddAttribute(11, "ChildContent", (RenderFragment)(label => label.AddContent(12, text)));
                    item.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Nothing is posted unless the user confirms; cancelling or dismissing the dialog ends the
        /// method silently.
        /// </summary>
        private async Task UpgradeGatewayFirmware()
        {
            var response = await ConfirmAction("Are you sure you want to upgrade the Gateway firmware?");
            if (response)
            {
                // For example, a UniqueKey of 42 gives
                // /api/v2/hardware/engage/gateway/42/updategatewayfirmware.
                var endpointUrl = $"/api/v2/hardware/engage/gateway/{Data.UniqueKey}/updategatewayfirmware";
                var jsendResponse = await HttpClient.PostJSendAsync(endpointUrl);
                if (jsendResponse.IsSuccess())
                {
                    Mixins.DisplayToast("Gateway firmware upgraded successfully", null, SweetAlertIcon.Success);
                }
                else
                {
                    Mixins.DisplayToast(
                        "Oops...",
                        "Something went wrong!\r\n " + jsendResponse.Message,
                        SweetAlertIcon.Warning
                    );
                }
            }
        }

        /// <summary>
        /// Follows the same confirm, post and toast flow as the gateway upgrade, changing only the
        /// endpoint suffix and the texts.
        /// </summary>
        private async Task UpgradeLockFirmware()
        {
            var response = await ConfirmAction("Are you sure you want to upgrade the Lock firmware?");
            if (response)
            {
                var endpointUrl = $"/api/v2/hardware/engage/gateway/{Data.UniqueKey}/updatelockfirmware";
                var jsendResponse = await HttpClient.PostJSendAsync(endpointUrl);
                if (jsendResponse.IsSuccess())
                {
                    Mixins.DisplayToast("Lock firmware upgraded successfully", null, SweetAlertIcon.Success);
                }
                else
                {
                    Mixins.DisplayToast(
                        "Oops...",
                        "Something went wrong!\r\n " + jsendResponse.Message,
                        SweetAlertIcon.Warning
                    );
                }
            }
        }

        /// <summary>
        /// Runs without confirmation. Because initialization also calls it, a toast appears every
        /// time the widget is initialized.
        /// </summary>
        private async Task RefreshSiteStatus()
        {
            var endpointUrl = $"/api/v2/hardware/engage/gateway/{Data.UniqueKey}/refreshsitestatus";
            var jsendResponse = await HttpClient.PostJSendAsync(endpointUrl);
            if (jsendResponse.IsSuccess())
            {
                Mixins.DisplayToast("Site refresh sent", null, SweetAlertIcon.Success);
            }
            else
            {
                Mixins.DisplayToast(
                    "Oops...",
                    "Something went wrong!\r\n " + jsendResponse.Message,
                    SweetAlertIcon.Warning
                );
            }
        }
        /// <summary>
        /// Returns true only when the dialog result's Value is exactly the string "true"; a cancel,
        /// a dismissal or any other value gives false.
        /// </summary>
        private async Task<bool> ConfirmAction(string message)
        {
            var response = await Mixins.Service.FireAsync(new SweetAlertOptions
            {
                Title = "FusionX",
                Text = message,
                Icon = SweetAlertIcon.Warning,
                ShowCancelButton = true,
            });

            return response.Value == "true";
        }

        protected override async Task OnInitializedAsync()
        {
            // Renders the buttons before the network request starts.
            await InvokeAsync(StateHasChanged);
            // Not awaited, so initialization finishes without waiting for the POST; its toast
            // appears whenever the request completes.
            RefreshSiteStatus();
        }

    }
}
