/*
 * Shows a door's live status as a grid widget, building its render tree by hand: a Muuri grid item
 * wraps an open or closed door icon and a DevExpress form layout of read-only text boxes. Two
 * pieces of state feed the display: HardwareStatus, the door's own status record, and
 * DriverOnline, taken from the first status whose type is the driver's. OnInitialized seeds
 * DriverOnline from the hub's current statuses, and later pushes arrive through UpdateStatus,
 * which stores the matching door record and asks for a re-render. Each field's text comes from a
 * delegate that runs at render time, so every render reads the latest state.
 */
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Server;
using Flex.Client.DataObjects.Hardware;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;

namespace Flex.Client.Components.Templates.Doors.Widget
{
    [Authorize]
    [DataTemplate("13:Door", 1, Category = "HardwareTreeItemWidget", Component = typeof(StatusEngage))]
    public class StatusEngage : WidgetItem, ITemplate, IHardwareStatus
    {

        [CascadingParameter] public SystemHub SystemHub { get; set; }
        [Parameter] public object DataContext { get; set; }
        [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }

        /// <summary>
        /// Null when DataContext is not a HardwareTreeItem, and UpdateStatus reads Data.Index
        /// without a null check.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MuuriGridItem>(0);
            builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            builder.AddAttribute(2, "Id", "DoorStatusWidget");
            builder.AddAttribute(3, "Title", "Status");
            // Passed as a delegate, so RenderContent runs only when MuuriGridItem renders its
            // child content.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-2");
            // A null HardwareStatus, or a missing or false "active" value, does not equal true, so
            // the closed-door icon is shown.
            if (HardwareStatus?["active"].WithDefault<bool?>(null) == true)
            {
                builder.AddMarkupContent(9, "<span><i class=\"fad fa-door-open fa-w-20 fa-3x\"></i></span>");
            }
            else
            {
                builder.AddMarkupContent(10, "<span><i class=\"fad fa-door-closed fa-w-20 fa-3x\"></i></span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n\r\n        ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col");
            builder.OpenComponent<DxFormLayout>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)RenderItems);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        void RenderItems(RenderTreeBuilder builder)
        {
            // Each item uses up to eight sequence numbers, which sets the gaps between calls: 16
            // for the layout item, 17–19 for its attributes, then 20–23 for the text box, so the
            // separator markup takes 24.
            AddReadOnlyItem(builder, 16, "Driver Online", () => (DriverOnline ? "Yes" : "No").Humanize());
            builder.AddMarkupContent(24, "\r\n                ");
            AddReadOnlyItem(builder, 25, "Door Online", () => (DoorOnline ? "Yes" : "No").Humanize());
            builder.AddMarkupContent(33, "\r\n                ");
            AddReadOnlyItem(builder, 34, "Door State", () => StatusText("doorState"));
            builder.AddMarkupContent(42, "\r\n\r\n                ");
            AddReadOnlyItem(builder, 43, "Door Mode", () => StatusText("mode"));
            builder.AddMarkupContent(51, "\r\n\r\n                ");
            // Passing false drops the CssClass attribute, so this item uses 52–58 and the next
            // markup takes 59.
            AddReadOnlyItem(builder, 52, "Held", () => Message(HardwareStatus, "held"), false);
            builder.AddMarkupContent(59, "\r\n\r\n                ");
            AddReadOnlyItem(builder, 60, "Forced", () => Message(HardwareStatus, "forced"), false);
            builder.AddMarkupContent(67, "\r\n\r\n                ");
            AddReadOnlyItem(builder, 68, "Model", () => StatusText("model"));
            builder.AddMarkupContent(76, "\r\n\r\n                ");
            AddReadOnlyItem(builder, 77, "Battery State", () => StatusText("batteryStatus"));
            builder.AddMarkupContent(85, "\r\n\r\n                ");
            AddReadOnlyItem(builder, 86, "Rtc Battery State", () => StatusText("rtcBatteryStatus"));
        }

        void AddReadOnlyItem(RenderTreeBuilder builder, int sequence, string caption, Func<string> text, bool inputField = true)
        {
            builder.OpenComponent<DxFormLayoutItem>(sequence);
            builder.AddAttribute(sequence + 1, "Caption", caption);
            builder.AddAttribute(sequence + 2, "ColSpanMd", 12);
            // The template captures the text delegate, so the value is read each time the template
            // renders, not when the item is built.
            builder.AddAttribute(sequence + 3, "Template", (RenderFragment<object>)(context => textBuilder =>
            {
                // Text gets sequence+7 with the CSS class and sequence+6 without it.
                var next = sequence + 4;
                textBuilder.OpenComponent<DxTextBox>(next++);
                if (inputField) textBuilder.AddAttribute(next++, "CssClass", "input-field");
                textBuilder.AddAttribute(next++, "ReadOnly", true);
                textBuilder.AddAttribute(next, "Text", text());
                textBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        string StatusText(string key)
        {
            // A null status or a missing value gives "Unknown"; Humanize also turns camel-case
            // values into sentence form, e.g. "someValue" becomes "Some value".
            return (HardwareStatus?[key].WithDefault<string>(null) ?? "Unknown").Humanize();
        }

        string Message(DataObjects.Hardware.Status status, string prefix) 
        {
            if (status == null) return "Unknown";
            // The key is built from the prefix, e.g. "held" reads "heldOpen"; a missing or false
            // value gives "No".
            if (status[prefix + "Open"].WithDefault(false) == false) return "No";
            return "Yes";
        }

        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
        {
            // The driver entry is matched by type alone, so DriverOnline is updated even when no
            // door entry is in this batch.
            var driver = status.FirstOrDefault(p => p.Type == "13:Driver");

            if (driver != null) 
            {
                DriverOnline = driver["online"].WithDefault(false);
            }
            var s = status.FirstOrDefault(s => s.Index == Data.Index);

            // Returns true if only the driver entry was found, but no re-render is requested on
            // that path.
            if (s == null) return driver != null;

            HardwareStatus = s;

            // InvokeAsync runs StateHasChanged through the component's dispatcher; the returned
            // task is not awaited.
            InvokeAsync(StateHasChanged);
            return true;
        }

        bool DoorOnline => HardwareStatus?["online"].WithDefault<bool?>(null) == true;
        bool DriverOnline { get; set; }

        protected override void OnInitialized()
        {
            // SystemHub must be cascaded from an ancestor before initialization, since it is
            // dereferenced here.
            var driver = SystemHub.Statuses.Values.FirstOrDefault(p => p.Type == "13:Driver");

            DriverOnline = driver != null ? driver["online"].WithDefault(false) : false;
        }

        [Inject] HttpClient HttpClient { get; set; }
        [Inject] IJSRuntime Runtime { get; set; }
        [Inject] ILogger<Status> Logger { get; set; }
    }
}
