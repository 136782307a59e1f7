/*
 * Draws a chart of event counts per time slot, with area series for total, granted, denied and
 * alarm counts over a shared text argument. UpdateWidgets keeps the first EventsTimeframe model it
 * sees and afterwards only swaps in new Datasets, so the Settings object from that first model
 * persists. The legend can toggle each series, and each toggle is written back into the matching
 * Settings flag, which then controls that series' visibility on later renders. Before any model
 * arrives, the component renders nothing, not even a card frame.
 */
using Flex.Client.Components.Framework;
using Flex.Client.Components.Hardware;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using Microsoft.JSInterop;
using static Flex.Client.DataObjects.Dashboard.Widgets.EventsTimeframe;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Components.Dashboard.Widgets
{
    [Authorize]
    public class DashboardEventsTimeframe : WidgetItem
    {
        [Inject]
        private ILogger<DashboardEventsTimeframe> Logger { get; set; } = null!;

        /// <summary>
        /// First EventsTimeframe received. Later updates replace only its Datasets, so its Settings
        /// survive for the component's lifetime.
        /// </summary>
        private EventsTimeframe? widget = null;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (widget != null)
            {
                // The chart binds directly to widget.Datasets, so replacing that list in
                // UpdateWidgets is enough to show new data on the next render.
                __builder.OpenComponent<DevExpress.Blazor.DxChart<Dataset>>(0);
                __builder.AddAttribute(1, "Data", widget.Datasets);
                __builder.AddAttribute(2, "Width", "100%");
                __builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
                {
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartLegend>(4);
                    // Lets the user hide or show a series by clicking its legend entry, which
                    // triggers the VisibleChanged callbacks below.
                    __builder2.AddAttribute(5, "AllowToggleSeries", true);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(6, "\r\n\r\n        ");
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartArgumentAxis>(7);
                    __builder2.AddAttribute(8, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                    {
                        __builder3.OpenComponent<DevExpress.Blazor.DxChartAxisTitle>(9);
                        // Humanizer pluralizes from the numbers. For example, Hours 24 and
                        // Interval 60 give "Past 24 hours in 60 minutes intervals", while Hours 1
                        // gives "1 hour".
                        __builder3.AddAttribute(10, "Text", $"Past {"hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric)} in {"minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric)} intervals");
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(11, "\r\n\r\n        ");
                    // All four series use Argument as the x value and each reads one int count
                    // from the same Dataset rows.
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(12);
                    __builder2.AddAttribute(13, "Name", "Total");
                    __builder2.AddAttribute(14, "ArgumentField", (System.Linq.Expressions.Expression<System.Func<Dataset, string>>)(p => p.Argument));
                    __builder2.AddAttribute(15, "ValueField", (System.Linq.Expressions.Expression<System.Func<Dataset, int>>)(p => p.Total));
                    __builder2.AddAttribute(16, "Color", System.Drawing.Color.FromArgb(0, 127, 163));
                    __builder2.AddAttribute(17, "Visible", widget.Settings.Total);
                    // Two-way binding: a legend toggle writes the new visibility into
                    // widget.Settings.Total, and the Visible attribute above reads it back on the
                    // next render. Granted, Denied and Alarms repeat the same pattern with their
                    // own flags.
                    __builder2.AddAttribute(18, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => widget.Settings.Total = __value, widget.Settings.Total));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(19, "\r\n        ");
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(20);
                    __builder2.AddAttribute(21, "Name", "Granted");
                    __builder2.AddAttribute(22, "ArgumentField", (System.Linq.Expressions.Expression<System.Func<Dataset, string>>)(p => p.Argument));
                    __builder2.AddAttribute(23, "ValueField", (System.Linq.Expressions.Expression<System.Func<Dataset, int>>)(p => p.Granted));
                    __builder2.AddAttribute(24, "Color", System.Drawing.Color.FromArgb(35, 165, 83));
                    __builder2.AddAttribute(25, "Visible", widget.Settings.Granted);
                    __builder2.AddAttribute(26, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => widget.Settings.Granted = __value, widget.Settings.Granted));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(27, "\r\n        ");
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(28);
                    __builder2.AddAttribute(29, "Name", "Denied");
                    __builder2.AddAttribute(30, "ArgumentField", (System.Linq.Expressions.Expression<System.Func<Dataset, string>>)(p => p.Argument));
                    __builder2.AddAttribute(31, "ValueField", (System.Linq.Expressions.Expression<System.Func<Dataset, int>>)(p => p.Denied));
                    __builder2.AddAttribute(32, "Color", System.Drawing.Color.FromArgb(255, 152, 0));
                    __builder2.AddAttribute(33, "Visible", widget.Settings.Denied);
                    __builder2.AddAttribute(34, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => widget.Settings.Denied = __value, widget.Settings.Denied));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(35, "\r\n        ");
                    __builder2.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(36);
                    __builder2.AddAttribute(37, "Name", "Alarms");
                    __builder2.AddAttribute(38, "ArgumentField", (System.Linq.Expressions.Expression<System.Func<Dataset, string>>)(p => p.Argument));
                    __builder2.AddAttribute(39, "ValueField", (System.Linq.Expressions.Expression<System.Func<Dataset, int>>)(p => p.Alarms));
                    __builder2.AddAttribute(40, "Color", System.Drawing.Color.FromArgb(220, 53, 69));
                    __builder2.AddAttribute(41, "Visible", widget.Settings.Alarms);
                    __builder2.AddAttribute(42, "VisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => widget.Settings.Alarms = __value, widget.Settings.Alarms));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Takes the first EventsTimeframe among the pushed widgets; with none present it returns
        /// false and keeps the current state.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            var model = values.OfType<EventsTimeframe>().FirstOrDefault();

            if (model is null)
            {
                return false;
            }

            // The first model is kept whole, and later ones contribute only Datasets. As a result,
            // their Settings, including any different Hours or Interval, are not applied here.
            if (widget is null)
            {
                widget = model;
            }
            else
            {
                widget.Datasets = model.Datasets;
            }

            // Schedules this component's own redraw without awaiting it; this is the only way new
            // data appears.
            InvokeAsync(StateHasChanged);

            // Returns false in every case, so this widget never asks the caller for a render and
            // relies on the local redraw above.
            return false; 
        }
    }
}
