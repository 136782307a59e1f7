/*
 * Renders a controller status card showing a signal icon for whether the controller is online.
 * UpdateStatus picks the entry whose Index matches this item's Index out of a status batch, stores
 * it in HardwareStatus and schedules a re-render. BuildRenderTree wraps RenderContent in a
 * MuuriGridItem titled "Status", and RenderContent chooses among three icons.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Flex.Client.Components.Templates.Controllers.Widget
{
    [Authorize]
    [DataTemplate("0:Controller", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
    public class Status : WidgetItem, ITemplate, IHardwareStatus
    {
        [Parameter]
        public DataObjects.Hardware.Status HardwareStatus { set; get; }

        [Parameter]
        public object DataContext { set; get; }

        /// <summary>
        /// Null when DataContext is null or not a HardwareTreeItem. UpdateStatus dereferences it,
        /// so DataContext must be set to a HardwareTreeItem before any status arrives.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        [Inject]
        private IJSRuntime Runtime { set; get; }

        [Inject]
        private ILogger<Status> Logger { set; get; }

        /// <summary>
        /// The first status with a matching Index wins. When none matches, HardwareStatus is kept
        /// and false is returned.
        /// </summary>
        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
        {
            DataObjects.Hardware.Status newStatus = status.FirstOrDefault(s => s.Index == Data.Index);

            if (newStatus != null)
            {
                HardwareStatus = newStatus;
                _ = InvokeAsync(StateHasChanged);
                return true;
            }

            return false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = RenderContent;

            builder.OpenComponent<MuuriGridItem>(0);
            builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            builder.AddAttribute(2, "Id", "ControllerStatusWidget");
            builder.AddAttribute(3, "Title", "Status");
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-2");

            // If HardwareStatus is null, the null-conditional chain short-circuits and online is
            // null, which selects the neutral icon below.
            bool? online = HardwareStatus?["online"].WithDefault(false);

            // There are three outcomes: false shows a red signal-slash icon, true a green signal
            // icon, and null (no status yet) an uncoloured icon. Each branch has its own sequence
            // number so the renderer treats a changed state as different content.
            if (online == false)
                builder.AddMarkupContent(9, "<span><i class=\"fad fa-signal-slash fa-w-20 fa-3x text-danger\"></i></span>");
            else if (online == true)
                builder.AddMarkupContent(10, "<span><i class=\"fad fa-signal fa-w-20 fa-3x text-success\"></i></span>");
            else
                builder.AddMarkupContent(11, "<span><i class=\"fad fa-signal-alt-slash fa-w-20 fa-3x\"></i></span>");

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
