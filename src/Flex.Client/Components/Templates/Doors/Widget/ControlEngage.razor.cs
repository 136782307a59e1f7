/*
 * Renders a door control widget with a momentary-unlock button and two dropdown menus. One menu
 * changes the door mode and the other starts a download; each action posts to a hardware API and
 * shows a toast with the outcome. Availability is worked out on every render from three inputs:
 * the user's rights in UserInfo, whether a driver status reports online, and whether this door's
 * HardwareStatus reports online. OnInitialized seeds the driver flag from the cascaded SystemHub.
 * UpdateStatus refreshes both flags from later status batches and requests a re-render when this
 * door's status is in the batch. The menus are rendered hidden and attached to their toggle
 * buttons through JS interop after the first render.
 */
namespace Flex.Client.Components.Templates.Doors.Widget
{
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    using BlazorComponentUtilities;

    using BlazorStrap;

    using CurrieTechnologies.Razor.SweetAlert2;

    using Flex.Client.Components.Framework;
    using Flex.Client.Components.Server;
    using Flex.Client.DataObjects.Hardware;
    using Flex.Client.DataObjects.Hardware.Engage.Enumerations;
    using Flex.Client.DataObjects.Privileges;
    using Flex.Client.DataObjects.Responses;
    using Flex.Client.Services.Abstractions;

    using Humanizer;

    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Authorize requires an authenticated user for the component. DataTemplate ties it to the
    /// "13:Door" key, the value 2 and the HardwareTreeItemWidget category, sharing the "13:" prefix
    /// used for the driver status below.
    /// </summary>
    [Authorize]
    [DataTemplate("13:Door", 2, Component = typeof(ControlEngage), Category = "HardwareTreeItemWidget")]
    public class ControlEngage : WidgetItem, ITemplate, IHardwareStatus
    {
        #region Private Properties

        /// <summary>
        /// Filled in by the render tree for the door-mode toggle. It is only usable after the first
        /// render, which is why tooltip setup happens in OnAfterRenderAsync.
        /// </summary>
        private ElementReference DoorModeButton { get; set; }

        /// <summary>
        /// Filled in by the render tree for the download toggle; it is used in the same way as
        /// DoorModeButton.
        /// </summary>
        private ElementReference DownloadModeButton { get; set; }

        /// <summary>
        /// Starts false, is set in OnInitialized and is updated in UpdateStatus. While it is false,
        /// the unlock button and every menu item render disabled.
        /// </summary>
        private bool DriverOnline { get; set; }

        #endregion

        #region Public Properties

        [CascadingParameter]
        public SystemHub SystemHub { get; set; }

        /// <summary>
        /// Supplied untyped; Data below reinterprets it.
        /// </summary>
        [Parameter] public object DataContext { get; set; }

        [CascadingParameter] public UserInfo UserInfo { get; set; }

        /// <summary>
        /// Uses 'as', so any other object yields null rather than throwing. Every action reads
        /// Data.UniqueKey and UpdateStatus reads Data.Index, so a HardwareTreeItem is expected
        /// here.
        /// </summary>
        public HardwareTreeItem Data => this.DataContext as HardwareTreeItem;

        #endregion

        #region Private Properties

        /// <summary>
        /// Recomputed on every read, so each render reflects current rights. With a null UserInfo
        /// the short-circuit adds "disabled" without indexing it; otherwise the right's value is
        /// cast to bool. The result is either "btn btn-secondary" or "btn btn-secondary disabled".
        /// </summary>
        private string DoorModeClass =>
            new CssBuilder("btn btn-secondary")
                .AddClass("disabled", () => this.UserInfo == null || !(bool)this.UserInfo[UserRights.AllowCtrlAcmMode])
                .Build();

        #endregion

        #region Private Methods

        /// <summary>
        /// Hides the download menu popup, then posts the camel-cased mode name to this door's
        /// engage download endpoint. For example, DownloadMode.DoorSettings is sent as
        /// "doorSettings". The outcome is reported only through a toast, with the server's message
        /// appended on failure.
        /// </summary>
        private async Task ExecuteDownloadMode(string downloadMode)
        {
            await this.DownloadModeButton.TippyHide(this.Runtime);

            var url = $"/api/v2/hardware/engage/door/{this.Data.UniqueKey}/download";

            var response = await this.HttpClient.PostJSendAsync(url, downloadMode.Camelize());

            if (response.IsSuccess())
            {
                this.Mixins.DisplayToast("Download initiated...", icon: SweetAlertIcon.Success);
            }
            else
            {
                this.Mixins.DisplayToast(
                    "Oops...",
                    "Something went wrong!\r\n" + response.Message,
                    SweetAlertIcon.Warning);
            }
        }

        /// <summary>
        /// Returns silently without the AllowCtrlAcmMode right. Otherwise it hides the menu and
        /// posts the camel-cased mode to the door mode endpoint, which has no engage segment,
        /// unlike the download URL. For example, DoorMode.LockCardOnly becomes "lockCardOnly".
        /// </summary>
        private async Task ChangeDoorMode(string mode)
        {
            if (!(bool)this.UserInfo[UserRights.AllowCtrlAcmMode]) return;
            await this.DoorModeButton.TippyHide(this.Runtime);

            var url = $"/api/v2/hardware/door/{this.Data.UniqueKey}/mode";
            var response = await this.HttpClient.PostJSendAsync(url, mode.Camelize());
            if (response.IsSuccess())
            {
                this.Mixins.DisplayToast("Door mode changed successfully", icon: SweetAlertIcon.Success);
            }
            else
            {
                this.Mixins.DisplayToast(
                    "Oops...",
                    "Something went wrong!\r\n" + response.Message,
                    SweetAlertIcon.Warning);
            }
        }

        /// <summary>
        /// Rechecks AllowCtrlAcmUnlock even though the button already renders disabled without it,
        /// then posts with no body to the momentaryunlock endpoint. There is no popup to hide here,
        /// since the button is not a menu.
        /// </summary>
        private async Task MomentarilyUnlock()
        {
            if (!(bool)this.UserInfo[UserRights.AllowCtrlAcmUnlock])
            {
                return;
            }

            var url = $"/api/v2/hardware/door/{this.Data.UniqueKey}/momentaryunlock";

            var response = await this.HttpClient.PostJSendAsync(url);
            if (response.IsSuccess())
            {
                this.Mixins.DisplayToast("Door momentarily unlocked successfully", icon: SweetAlertIcon.Success);
            }
            else
            {
                this.Mixins.DisplayToast(
                    "Oops...",
                    "Something went wrong!\r\n " + response.Message,
                    SweetAlertIcon.Warning);
            }
        }

        #endregion

        #region Component Overrides

        /// <summary>
        /// Hand-written render tree. Sequence numbers must be literals that are unique within this
        /// method, because Blazor's diffing matches frames between renders by them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MuuriGridItem>(0);
            builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            builder.AddAttribute(2, "Id", "DoorControlWidget");
            builder.AddAttribute(3, "Title", "Control");
            // The Buttons fragment holds the two toggles. Each data-template value equals the id
            // of a hidden BSDropdownMenu rendered further down, which is how a toggle is paired
            // with its menu.
            builder.AddAttribute(4, "Buttons", (RenderFragment)(buttons =>
            {
                buttons.OpenElement(5, "button");
                buttons.AddAttribute(6, "class", this.DoorModeClass);
                buttons.AddAttribute(7, "data-template", "control-door-menu-template");
                buttons.AddAttribute(8, "data-tippy-placement", "bottom-start");
                buttons.AddAttribute(9, "data-tippy-arrow", "false");
                buttons.AddAttribute(10, "data-tippy-trigger", "click");
                buttons.AddAttribute(11, "data-tippy-theme", "light");
                // Stores the rendered element so that OnAfterRenderAsync and ChangeDoorMode can
                // address it.
                buttons.AddElementReferenceCapture(12, value => this.DoorModeButton = value);
                buttons.AddMarkupContent(13, "<i class=\"fas fa-door-open\"></i><i class=\"fas fa-caret-down ml-1\"></i>");
                buttons.CloseElement();
                buttons.AddMarkupContent(14, "\r\n        ");
                buttons.OpenElement(15, "button");
                buttons.AddAttribute(16, "class", "btn btn-secondary");
                buttons.AddAttribute(17, "data-template", "control-download-menu-template");
                buttons.AddAttribute(18, "data-tippy-placement", "bottom-start");
                buttons.AddAttribute(19, "data-tippy-arrow", "false");
                buttons.AddAttribute(20, "data-tippy-trigger", "click");
                buttons.AddAttribute(21, "data-tippy-theme", "light");
                buttons.AddElementReferenceCapture(22, value => this.DownloadModeButton = value);
                buttons.AddMarkupContent(23, "<i class=\"fas fa-download\"></i><i class=\"fas fa-caret-down ml-1\"></i>");
                buttons.CloseElement();
            }));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DevExpress.Blazor.DxFormLayout>(25);
                content.AddAttribute(26, "CaptionPosition", DevExpress.Blazor.CaptionPosition.Horizontal);
                content.AddAttribute(27, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(28);
                    layout.AddAttribute(29, "ColSpanMd", 12);
                    // The template receives a context object that it does not read; the unlock
                    // button depends only on component state.
                    layout.AddAttribute(30, "Template", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<BSButton>(31);
                        item.AddAttribute(32, "Size", BlazorStrap.Size.Small);
                        item.AddAttribute(33, "Color", BlazorStrap.Color.Danger);
                        item.AddAttribute(34, "Class", "mt-2 btn-block");
                        item.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.MomentarilyUnlock()));
                        // Disabled when the driver is offline, when UserInfo is missing, or when
                        // the unlock right is absent. Unlike the menu items, the door's own online
                        // flag is not consulted here.
                        item.AddAttribute(36, "IsDisabled", !this.DriverOnline || this.UserInfo == null || !(bool)this.UserInfo[UserRights.AllowCtrlAcmUnlock]);
                        item.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "Momentary Unlock")));
                        item.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(39, "\r\n\r\n");

            // Rendered with display:none, so it is shown only as the content of the tooltip
            // attached to the toggle whose data-template names this id.
            builder.OpenComponent<BSDropdownMenu>(40);
            builder.AddAttribute(41, "id", "control-door-menu-template");
            builder.AddAttribute(42, "style", "display: none;");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<BSDropdownItem>(44);
                menu.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ChangeDoorMode(DoorMode.LockCardOnly.ToString())));
                // Each door-mode item requires both the driver and this door to be online. The
                // mode right is checked only inside ChangeDoorMode, not here.
                menu.AddAttribute(46, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, "Locked (Card Only)")));
                menu.CloseComponent();
                menu.AddMarkupContent(49, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(50);
                menu.AddAttribute(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ChangeDoorMode(DoorMode.Unlocked.ToString())));
                menu.AddAttribute(52, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, "Unlocked")));
                menu.CloseComponent();
                menu.AddMarkupContent(55, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(56);
                menu.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ChangeDoorMode(DoorMode.Lockdown.ToString())));
                menu.AddAttribute(58, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Lockdown")));
                menu.CloseComponent();
                menu.AddMarkupContent(61, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(62);
                menu.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ChangeDoorMode(DoorMode.RemoveLockdown.ToString())));
                menu.AddAttribute(64, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(65, "ChildContent", (RenderFragment)(text => text.AddContent(66, "Remove Lockdown")));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(67, "\r\n\r\n");

            // Second hidden menu, paired with the download toggle by its id.
            builder.OpenComponent<BSDropdownMenu>(68);
            builder.AddAttribute(69, "id", "control-download-menu-template");
            builder.AddAttribute(70, "style", "display: none;");
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<BSDropdownItem>(72);
                // Download items use the same online gate as the door-mode items; neither these
                // items nor ExecuteDownloadMode check a user right.
                menu.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ExecuteDownloadMode(DownloadMode.All.ToString())));
                menu.AddAttribute(74, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, "Download All")));
                menu.CloseComponent();
                menu.AddMarkupContent(77, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(78);
                menu.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ExecuteDownloadMode(DownloadMode.DoorSettings.ToString())));
                menu.AddAttribute(80, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, "Download Door Settings/Configuration")));
                menu.CloseComponent();
                menu.AddMarkupContent(83, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(84);
                menu.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ExecuteDownloadMode(DownloadMode.Credentials.ToString())));
                menu.AddAttribute(86, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, "Download Credentials")));
                menu.CloseComponent();
                menu.AddMarkupContent(89, "\r\n    ");
                menu.OpenComponent<BSDropdownItem>(90);
                menu.AddAttribute(91, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => this.ExecuteDownloadMode(DownloadMode.TimeSchedules.ToString())));
                menu.AddAttribute(92, "IsDisabled", !this.DriverOnline || !this.DoorOnline);
                menu.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, "Download Time Schedules")));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Tooltips are attached once; every later render returns here immediately.
            if (!firstRender) return;

            // Element references are only populated after a render, so these calls could not run
            // in OnInitialized.
            await this.DoorModeButton.TippyByTemplate(this.Runtime);
            await this.DownloadModeButton.TippyByTemplate(this.Runtime);
        }

        #endregion

        #region Implementation of IHardwareStatus

        [Parameter]
        public DataObjects.Hardware.Status HardwareStatus { get; set; }

        /// <summary>
        /// A missing status, a missing "online" token, null and false all yield false; only an
        /// explicit true marks the door online.
        /// </summary>
        private bool DoorOnline => this.HardwareStatus is not null && JTokenExtensions.WithDefault<bool?>(this.HardwareStatus["online"]) == true;

        /// <summary>
        /// Seeds the driver flag before the first render so the initial buttons already reflect it.
        /// </summary>
        protected override void OnInitialized()
        {
            // Takes the first "13:Driver" status among all statuses held by the hub. With none,
            // DriverOnline stays false.
            var driver = this.SystemHub.Statuses.Values.FirstOrDefault(p => p.Type == "13:Driver");

            this.DriverOnline = driver is not null && JTokenExtensions.WithDefault(driver["online"], false);
        }

        /// <summary>
        /// Updates the driver flag if the batch has a driver entry, then looks for this door by
        /// matching Index. It returns true if either was found. A batch with only a driver entry
        /// updates DriverOnline and returns true, without replacing HardwareStatus or re-rendering
        /// here. A batch with neither returns false.
        /// </summary>
        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
        {
            var driver = status.FirstOrDefault(p => p.Type == "13:Driver");

            if (driver is not null) this.DriverOnline = JTokenExtensions.WithDefault(driver["online"], false);

            var found = status.FirstOrDefault(p => p.Index == this.Data.Index);

            if (found is null) return driver != null;

            // Replacing the status is what changes DoorOnline, and with it the disabled state of
            // every menu item.
            this.HardwareStatus = found;

            // InvokeAsync runs StateHasChanged on the renderer's context, because this synchronous
            // method is not itself a Blazor event handler. The returned task is not awaited.
            this.InvokeAsync(this.StateHasChanged);

            return true;
        }

        #endregion

        #region Services

        /// <summary>
        /// Used for the Tippy interop calls on the two toggle buttons.
        /// </summary>
        [Inject]
        IJSRuntime Runtime { get; set; }

        /// <summary>
        /// Shows the success and warning toasts after each action.
        /// </summary>
        [Inject] IAlertMixins Mixins { get; set; }

        /// <summary>
        /// Sends the JSend posts for the mode, download and unlock actions.
        /// </summary>
        [Inject] HttpClient HttpClient { get; set; }

        [Inject] ILogger<Control> Logger { get; set; }

        #endregion
    }
}
