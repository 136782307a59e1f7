/*
 * Shows a sub-controller's online state as a single signal icon inside a grid card. UpdateStatus
 * picks the pushed status entry whose Index matches the bound tree item, stores it in
 * HardwareStatus and schedules a re-render, and the icon is then chosen from that entry's "online"
 * flag.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Templates.SubControllers.Widget
{
    /// <summary>
    /// Registered under the "0:SubController" key in the HardwareTreeItemWidget category, and
    /// restricted to authorized users.
    /// </summary>
    [Authorize]
    [DataTemplate("0:SubController", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
    public class Status : WidgetItem, ITemplate, IHardwareStatus
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            __builder.AddAttribute(2, "Id", "ControllerStatusWidget");
            __builder.AddAttribute(3, "Title", "Status");
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
                __builder2.OpenElement(5, "div");
                __builder2.AddAttribute(6, "class", "row");
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "col-2");
                bool? val;
                // val is null when no status has arrived, because the null-conditional stops
                // before the lookup. That gives three cases: false shows a red signal-slash icon,
                // true a green signal icon, and null the uncoloured fallback icon.
                if ((val = HardwareStatus?["online"].WithDefault(false)) == false)
                {
                __builder2.AddMarkupContent(9, "<span><i class=\"fad fa-signal-slash fa-w-20 fa-3x text-danger\"></i></span>");
                }
                else
                if (val == true)
                {
                __builder2.AddMarkupContent(10, "<span><i class=\"fad fa-signal fa-w-20 fa-3x text-success\"></i></span>");
                }
                else
                {
                __builder2.AddMarkupContent(11, "<span><i class=\"fad signal-alt-slash fa-w-20 fa-3x\"></i></span>");
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public Flex.Client.DataObjects.Hardware.Status HardwareStatus { get; set; }

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public object DataContext { get; set; }

        /// <inheritdoc/>
        public HardwareTreeItem? Data => DataContext as HardwareTreeItem;

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Inject] private Microsoft.JSInterop.IJSRuntime Runtime { get; set; }
        [Microsoft.AspNetCore.Components.Inject] private Microsoft.Extensions.Logging.ILogger<Status> Logger { get; set; }

        /// <summary>
        /// Adopts the first status whose Index equals Data.Index, schedules a re-render and returns
        /// true. With no match, the previous status and icon stay in place and it returns false.
        /// </summary>
        public override bool UpdateStatus(Flex.Client.DataObjects.Hardware.Status[] status)
        {
            var widget = status.FirstOrDefault(s => s.Index == Data.Index);
            if (widget is not null)
            {
                HardwareStatus = widget;
                InvokeAsync(StateHasChanged);
                return true;
            }
            return false;
        }
    }
}
