/*
 * Renders a server status panel inside a dashboard grid item, using the latest SystemMonitoring
 * object passed to UpdateWidgets. UpdateWidgets stores that object in the widget field and queues
 * a re-render. BuildRenderTree, WidgetClassName, MemoryClassName and GetMemoryColor all read that
 * same field. Until the first object arrives the field is null, so the grid item carries d-none
 * and its content fragment builds nothing. After that, the render draws a CPU gauge, memory
 * figures, a coloured memory bar, and a table of installed services, each with a running or
 * not-running dot.
 */
#pragma warning disable 1591

namespace Flex.Client.Components.Dashboard.Widgets
{
    #line hidden
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Security.Claims;
    using BlazorComponentUtilities;
    using BlazorStrap;
    using DevExpress.Blazor;
    using Flex.Client.Components;
    using Flex.Client.Components.Cardholders;
    using Flex.Client.Components.Dashboard;
    using Flex.Client.Components.Dashboard.Widgets;
    using Flex.Client.Components.Framework;
    using Flex.Client.Components.Hardware;
    using Flex.Client.Components.Layout;
    using Flex.Client.Components.Shared;
    using Flex.Client.Components.Transactions;
    using Flex.Client.DataObjects.Dashboard.Widgets;
    using Flex.Client.DataObjects.Hardware;
    using Flex.Client.DataObjects.Hardware.Enumerations;
    using Flex.Client.Services;
    using Flex.Client.Services.Abstractions;
    using Flex.Shared;
    using FluentValidation;
    using Humanizer;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.WebUtilities;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;
    using Microsoft.JSInterop;
    using Newtonsoft.Json;
    using Radzen;
    using Radzen.Blazor;
    using System.Net;
    using Blazored.FluentValidation;
    using Newtonsoft.Json.Linq;
    using Blazored.FluentValidation;

    #line default
    #line hidden
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Forms;
    using global::Microsoft.AspNetCore.Components.Routing;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.JSInterop;
    /// <summary>
    /// Dashboard widget showing server CPU load as a gauge, memory use as text and a vertical bar,
    /// and the status of installed services.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]


    // ReSharper disable once InconsistentNaming
    public class DashboardSystemStatus : WidgetItem
    {
        /// <summary>
        /// Holds the latest monitoring data; null means no data has arrived yet, and every reader
        /// checks for that. In the shown code it is only replaced as a whole, by UpdateWidgets, and
        /// never changed field by field.
        /// </summary>
        private DataObjects.Dashboard.Widgets.SystemMonitoring widget;

        /// <summary>
        /// Builds a MuuriGridItem with a fixed id and title, a CSS class from WidgetClassName, and
        /// the status layout as its ChildContent. The integer on each builder call is a fixed
        /// sequence number that the renderer uses to match frames between renders. That is why the
        /// per-service loop below repeats the same numbers for every row.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Flex.Client.Components.Framework.MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", WidgetClassName);
            __builder.AddAttribute(2, "Id", "DashboardSystemStatus");
            __builder.AddAttribute(3, "Title", "System Status");
            // Passes an empty fragment, so this widget's header shows no buttons.
            __builder.AddAttribute(4, "Buttons", (RenderFragment)(buttons => { }));
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                // Guards every read of widget members below. Together with d-none from
                // WidgetClassName, this means none of the body is built or shown before
                // UpdateWidgets supplies data.
                if (widget == null)
                {
                    return;
                }

                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "row");
                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "col-6");
                // The fixed height with hidden overflow crops the gauge to its upper part.
                content.AddAttribute(10, "style", "overflow: hidden;height:105px");
                content.OpenComponent<Flex.Client.Components.CanvasGauges.RadialGauge>(11);
                content.AddAttribute(12, "data-width", "200");
                content.AddAttribute(13, "data-height", "150");
                content.AddAttribute(14, "data-min-value", "0");
                content.AddAttribute(15, "data-max-value", "100");
                content.AddAttribute(16, "data-units", "CPU %");
                // A start angle of 90 with a 180-degree tick sweep gives a semicircular dial, and
                // the 105px crop above keeps only that half.
                content.AddAttribute(17, "data-start-angle", "90");
                content.AddAttribute(18, "data-ticks-angle", "180");
                content.AddAttribute(19, "data-border-shadow-width", "0");
                content.AddAttribute(20, "data-borders", "false");
                content.AddAttribute(21, "data-value-box", "false");
                content.AddAttribute(22, "data-minor-ticks", "2");
                // ProcessUsage is drawn on a 0 to 100 scale. The highlights colour 0 to 33 green,
                // 33 to 66 amber and 66 to 100 red, roughly matching the memory bar thresholds in
                // GetMemoryColor.
                content.AddAttribute(23, "data-value", (object)widget.ProcessUsage);
                content.AddAttribute(24, "data-fontUnitsSize", "22");
                content.AddAttribute(25, "data-fontTitleSize", "24");
                content.AddAttribute(26, "data-highlights", "[{\"from\":0,\"to\":33,\"color\":\"#259E5C\"},{\"from\":33,\"to\":66,\"color\":\"#EF9E41\"},{\"from\":66,\"to\":100,\"color\":\"#FB3B3F\"}]");
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(27, "\r\n                ");
                content.OpenElement(28, "div");
                content.AddAttribute(29, "class", "col");
                content.OpenComponent<BSRow>(30);
                content.AddAttribute(31, "ChildContent", (RenderFragment)(row =>
                {
                    row.AddMarkupContent(32, "<span class=\"text-info pb-1\">Memory</span>");
                }));
                content.CloseComponent();
                content.AddMarkupContent(33, "\r\n                    ");
                content.OpenComponent<BSRow>(34);
                content.AddAttribute(35, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(36, "small");
                    row.OpenElement(37, "span");
                    row.AddAttribute(38, "class", "font-weight-bold");
                    // Memory values are treated as kilobytes. For example, 8,388,608 total minus
                    // 4,194,304 free shows as "4 GB" In Use.
                    row.AddContent(39, (widget.TotalMemory - widget.FreeMemory).Kilobytes().Humanize("#.#"));
                    row.CloseElement();
                    // The non-breaking space keeps the figure and its label together on one line.
                    row.AddContent(40, "\u00A0");
                    row.AddMarkupContent(41, "<span>In Use</span>");
                    row.CloseElement();
                }));
                content.CloseComponent();
                content.AddMarkupContent(42, "\r\n                    ");
                // Memory figures are formatted with the "#.#" pattern, so fractional units keep
                // one decimal. For example, 1,572,864 kilobytes displays as "1.5 GB".
                content.OpenComponent<BSRow>(43);
                content.AddAttribute(44, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(45, "small");
                    row.OpenElement(46, "span");
                    row.AddAttribute(47, "class", "font-weight-bold");
                    // The "Available" label shows TotalMemory, not FreeMemory.
                    row.AddContent(48, widget.TotalMemory.Kilobytes().Humanize("#.#"));
                    row.CloseElement();
                    row.AddContent(49, "\u00A0");
                    row.AddMarkupContent(50, "<span>Available</span>");
                    row.CloseElement();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(51, "\r\n                ");
                content.OpenElement(52, "div");
                // The vertical meter is a stack of nested divs. The innermost div gets its colour
                // class from MemoryClassName and its height and tooltip from UsedMemory.
                content.AddAttribute(53, "class", "col meter-vertical text-right");
                content.OpenElement(54, "div");
                content.AddAttribute(55, "class", "outer-wrapper m-0 p-1");
                content.OpenElement(56, "div");
                content.AddAttribute(57, "class", "column-wrapper");
                content.OpenElement(58, "div");
                // Example: with UsedMemory at 50 the class is "column bg-warning", the bar fills
                // half the wrapper, and the tooltip reads "50% Used".
                content.AddAttribute(59, "class", MemoryClassName);
                // UsedMemory is read as a percentage and sets the bar's height directly, so values
                // above 100 overflow the wrapper.
                content.AddAttribute(60, "style", "height: " + widget.UsedMemory.ToString() + "%");
                content.AddAttribute(61, "title", widget.UsedMemory.ToString() + "% Used");
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                // These five closes end the bar div, column-wrapper, outer-wrapper, the meter
                // column and the first row, in that order. The count must match the opens above,
                // or later elements nest inside the wrong parent.
                content.CloseElement();
                content.AddMarkupContent(62, "\r\n            ");
                content.OpenElement(63, "div");
                content.AddAttribute(64, "class", "row");
                content.OpenElement(65, "div");
                content.AddAttribute(66, "class", "col");
                content.OpenElement(67, "table");
                content.AddAttribute(68, "class", "table table-sm");
                content.OpenElement(69, "tbody");
                // Static header row. Its first cell is empty and set to width 100%, so the name
                // column takes the spare width and the status and details columns stay narrow.
                content.AddMarkupContent(70, "<tr><td style=\"width: 100%;\"></td>\r\n                                <td class=\"text-right\"><p class=\"small\">status</p></td>\r\n                                <td class=\"text-right\"><p class=\"small\">details</p></td></tr>");
                // Only installed services are listed, sorted by name.
                foreach (var service in widget.Services.Where(p => p.Installed).OrderBy(p => p.Name))
                {
                    // One row per listed service, with three cells: name, coloured dot and
                    // humanized status text.
                    content.OpenElement(71, "tr");
                    content.OpenElement(72, "td");
                    content.AddContent(73, service.Name);
                    content.CloseElement();
                    content.AddMarkupContent(74, "\r\n                                    ");
                    content.OpenElement(75, "td");
                    content.AddAttribute(76, "class", "text-center");
                    // Any status other than Running, including a null status, gets the red dot.
                    if (service.Status == ServiceStatus.Running)
                    {
                        content.AddMarkupContent(77, "<i class=\"fad fa-circle text-success\"></i>");
                    }
                    else
                    {
                        content.AddMarkupContent(78, "<i class=\"fad fa-circle text-danger\"></i>");
                    }

                    content.CloseElement();
                    content.AddMarkupContent(79, "\r\n                                    ");
                    content.OpenElement(80, "td");
                    content.AddAttribute(81, "class", "text-center");
                    // Humanizing the enum value splits a PascalCase member name into words, and
                    // humanizing the resulting string puts it in sentence case.
                    if (service.Status.HasValue)
                    {
                        // The details text is shown only when a status exists; a null status
                        // leaves the cell empty.
                        content.AddContent(82, service.Status.Value.Humanize().Humanize());
                    }

                    content.CloseElement();
                    content.CloseElement();
                }

                // Closes tbody, table, column and row, in that order, to balance the opens above
                // the loop.
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Same update rule as the recent-access widget: returns true on first data or a changed
        /// service count, and always stores and re-renders.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            // Takes the first SystemMonitoring among the values; any other widget data types in
            // the array are ignored.
            var widget = values.OfType<SystemMonitoring>().FirstOrDefault();
            if (widget == null)
            {
                // If this batch has no monitoring data, the stored data and the view stay as they
                // were.
                return false;
            }

            // True on the first delivery, when there is no earlier data to compare against.
            bool state = this.widget == null;

            // After the first delivery, the result is true only if the service count differs from
            // the stored data. Status or memory changes alone return false but still refresh the
            // view. For example, 5 services before and 6 now gives true; 5 and 5 gives false.
            if (!state && this.widget.Services.SafeCount() != widget.Services.SafeCount())
            {
                state = true;
            }

            // The new data is stored before the re-render is queued, so that render reads the new
            // values.
            this.widget = widget;

            // The re-render is queued through the renderer's dispatcher and not awaited, so this
            // method returns before the render runs.
            InvokeAsync(StateHasChanged);

            return state;
        }

        /// <summary>
        /// Hides the whole widget with d-none until data has arrived.
        /// </summary>
        private string WidgetClassName
        {
            get
            {
                // Example: with no data the result is "system-widget col-lg-4 col-md-6 col-xs-12
                // d-none"; once data exists, d-none is dropped. The getter builds a new CssBuilder
                // on each call, so the class is recomputed on every render.
                var css = new CssBuilder("system-widget col-lg-4 col-md-6 col-xs-12")
                    .AddClass("d-none", () => widget == null);

                return css.Build();
            }
        }

        private string MemoryClassName
        {
            get
            {
                // Always "column" plus exactly one bg- colour class, for example "column
                // bg-danger" at 80 percent used.
                var css = new CssBuilder("column")
                    .AddClass(GetMemoryColor());

                return css.Build();
            }
        }

        /// <summary>
        /// Bands: 67 and above is danger, 34 to 66 is warning, below 34 is success. With no data
        /// yet it falls back to info.
        /// </summary>
        private string GetMemoryColor()
        {
            if (widget == null)
            {
                return "bg-info";
            }

            // Example: 67 and 95 both return bg-danger here.
            if (widget.UsedMemory >= 67)
            {
                return "bg-danger";
            }

            // Reached only below 67, so this band covers 34 up to just under 67; for example, 50
            // gives bg-warning.
            if (widget.UsedMemory < 67 && widget.UsedMemory >= 34)
            {
                return "bg-warning";
            }

            // Everything below 34 ends here; for example, 20 gives bg-success.
            return "bg-success";
        }
    }
}
#pragma warning restore 1591
