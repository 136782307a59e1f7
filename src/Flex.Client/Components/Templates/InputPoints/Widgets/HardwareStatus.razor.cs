/*
 * Renders a grid widget titled "Status" that shows one input's current state: an icon for its
 * active flag plus read-only text boxes for its masked flag and fault value. UpdateStatus picks
 * the entry whose Index matches this item out of a status batch, stores it in HardwareStatus and
 * requests a re-render, and BuildRenderTree reads that stored entry. While nothing has been
 * stored, the icon shows a crossed-out bulb and both boxes read "Unknown".
 */
#pragma warning disable CS1998, CS0618
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Templates.InputPoints.Widgets
{
    using System.Linq;
    using Components.Framework;
    using DataObjects.Hardware;
    using DataObjects.Hardware.Enumerations;
    using DevExpress.Blazor;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using Newtonsoft.Json.Linq;


    /// <summary>
    /// The DataTemplate attribute registers this component under the same "0:Input" key and
    /// category as EventsTimeframe, with 1 in place of 0 as its second argument.
    /// </summary>
    [Authorize]
    [DataTemplate("0:Input", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
    public class Status : WidgetItem, ITemplate, IHardwareStatus
    {
        [Parameter]
        public object DataContext { get; set; }

        /// <summary>
        /// Settable as a component parameter, and also replaced by UpdateStatus whenever a matching
        /// entry arrives. BuildRenderTree treats null as "no status yet".
        /// </summary>
        [Parameter]
        public DataObjects.Hardware.Status HardwareStatus { get; set; }

        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        [Inject]
        private IJSRuntime Runtime { get; set; }

        [Inject]
        private ILogger<Status> Logger { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MuuriGridItem>(0);
            builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            builder.AddAttribute(2, "Id", "InputStatusWidget");
            builder.AddAttribute(3, "Title", "Status");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "row");

                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "col-2");

                // Three icon states: a crossed-out bulb when no status is stored, a lit bulb
                // styled text-danger when "active" reads true, and a plain bulb styled
                // text-success otherwise. "active" is read with false passed to WithDefault.
                if (HardwareStatus == null)
                {
                    content.AddMarkupContent(9, "<span><i class=\"fad fa-lightbulb-slash fa-w-20 fa-3x\"></i></span>");
                }
                else if (HardwareStatus["active"].WithDefault(false))
                {
                    content.AddMarkupContent(10, "<span><i class=\"fad fa-lightbulb-on fa-w-20 fa-3x text-danger\"></i></span>");
                }
                else
                {
                    content.AddMarkupContent(11, "<span><i class=\"fad fa-lightbulb fa-w-20 fa-3x text-success\"></i></span>");
                }

                content.CloseElement();

                content.AddMarkupContent(12, "\r\n\r\n        ");

                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "col");

                content.OpenComponent<DxFormLayout>(15);
                content.AddAttribute(16, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<DxFormLayoutItem>(17);
                    layout.AddAttribute(18, "Caption", "Masked");
                    layout.AddAttribute(19, "ColSpanMd", 12);
                    layout.AddAttribute(20, "Template", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<DxTextBox>(21);
                        item.AddAttribute(22, "ReadOnly", true);
                        // Falls back to "Unknown" with no status; otherwise it shows "Masked" or
                        // "Not masked" from the "masked" entry, with false passed as the default.
                        item.AddAttribute(23, "Text",
                            HardwareStatus == null
                                ? "Unknown"
                                : HardwareStatus["masked"].WithDefault(false) ? "Masked" : "Not masked");
                        item.CloseComponent();
                    }));
                    layout.CloseComponent();

                    layout.AddMarkupContent(24, "\r\n\r\n                ");

                    layout.OpenComponent<DxFormLayoutItem>(25);
                    layout.AddAttribute(26, "Caption", "Fault");
                    layout.AddAttribute(27, "ColSpanMd", 12);
                    layout.AddAttribute(28, "Template", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<DxTextBox>(29);
                        item.AddAttribute(30, "ReadOnly", true);
                        // Shows the enum name of the "fault" entry, with Fault.Inactive passed as
                        // the default; for example, that default would display as "Inactive".
                        item.AddAttribute(31, "Text",
                            HardwareStatus == null
                                ? "Unknown"
                                : HardwareStatus["fault"].WithDefault(Fault.Inactive).ToString());
                        item.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                content.CloseComponent();

                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Matches on Data.Index, so DataContext is expected to be a HardwareTreeItem. If several
        /// entries share the index, the first one wins. When nothing matches, including for an
        /// empty array, it returns false and keeps the previously shown status.
        /// </summary>
        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
        {
            var found = status.FirstOrDefault(s => s.Index == Data.Index);

            if (found != null)
            {
                HardwareStatus = found;

                // InvokeAsync marshals the refresh onto the renderer, letting status pushes from
                // outside its context update the display.
                InvokeAsync(StateHasChanged);

                return true;
            }

            return false;
        }
    }
}
