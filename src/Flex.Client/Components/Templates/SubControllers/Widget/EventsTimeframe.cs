/*
 * Renders a sub-controller's event timeline as a tabbed card holding an area chart of Total,
 * Online and Offline counts over a period. The chart data is not fetched here: UpdateWidgets
 * receives pushed dashboard widgets, keeps the first SubControllerTimeframe in the private widget
 * field and requests a re-render. The chart is drawn only when the first tab is active and a
 * timeframe has arrived, so the card body stays empty until then. The tab index is bound both ways
 * to ActiveTabIndex, whose setter also triggers a re-render.
 */
using System.Linq.Expressions;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Dataset = Flex.Client.DataObjects.Dashboard.Widgets.SubControllerTimeframe.Dataset;

namespace Flex.Client.Components.Templates.SubControllers.Widget
{
    /// <summary>
    /// Registered under the "0:SubController" key in the HardwareTreeItemWidget category, and
    /// restricted to authorized users.
    /// </summary>
    [Authorize]
    [DataTemplate("0:SubController", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
    public class EventsTimeframe : WidgetItem, ITemplate
    {

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
            __builder.AddAttribute(2, "data-id", "subcontroller-eventtimeframe-widget");
            __builder.OpenComponent<DevExpress.Blazor.DxTabs>(3);
            __builder.AddAttribute(4, "CssClass", "grid-item-header");
            __builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
            // Two-way binding: the tabs read ActiveTabIndex, and this callback writes the user's
            // selection back through the property setter, which re-renders the card.
            __builder.AddAttribute(6, "ActiveTabIndexChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ActiveTabIndex = __value, ActiveTabIndex)));
            __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
                // Only one tab is declared, at index 0, and index 0 is the value the chart
                // condition below checks for.
                __builder2.OpenComponent<DevExpress.Blazor.DxTab>(8);
                __builder2.AddAttribute(9, "Text", "timeline view");
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(10, "\r\n\r\n    ");
            __builder.OpenComponent<Shared.Card>(11);
            __builder.AddAttribute(12, "Class", "grid-item-content");
            __builder.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "row");
                __builder2.OpenElement(16, "div");
                __builder2.AddAttribute(17, "class", "col");
                // Both checks are needed. The widget field is null until UpdateWidgets first
                // succeeds, and the chart below dereferences widget.Datasets and widget.Settings.
                if (ActiveTabIndex == 0 && widget is not null)
                {
                __builder2.OpenComponent<DevExpress.Blazor.DxChart<Dataset>>(18);
                // The timeframe's Datasets collection is the chart's data source, and each Dataset
                // supplies one point to every series.
                __builder2.AddAttribute(19, "Data", (System.Collections.IEnumerable)(widget.Datasets));
                __builder2.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxChartLegend>(21);
                    // The legend lets the user show or hide each series at runtime, on top of the
                    // starting visibility set below.
                    __builder3.AddAttribute(22, "AllowToggleSeries", true);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(23, "\r\n                            ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxChartArgumentAxis>(24);
                    __builder3.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxChartAxisTitle>(26);
                        // ToQuantity puts the count in front and pluralizes the word as needed.
                        // For example, Hours 24 and Interval 15 give "Past 24 hours in 15 minutes
                        // intervals", while Hours 1 gives "1 hour".
                        __builder4.AddAttribute(27, "Text", "Past " + "hour".ToQuantity(widget.Settings.Hours) + " in " + "minute".ToQuantity(widget.Settings.Interval) + " intervals");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(28, "\r\n                            ");
                    // Each of the three area series plots the same Argument string on the x axis
                    // against one int counter. Its Visible flag comes from the matching Settings
                    // boolean, so a series switched off in settings starts hidden.
                    __builder3.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(29);
                    __builder3.AddAttribute(30, "Name", "Total");
                    __builder3.AddAttribute(31, "ArgumentField", (Expression<Func<Dataset, string>>)(p => p.Argument));
                    __builder3.AddAttribute(32, "ValueField", (Expression<Func<Dataset, int>>)(p => p.Total));
                    __builder3.AddAttribute(33, "Color", System.Drawing.Color.FromArgb(0, 127, 163));
                    __builder3.AddAttribute(34, "Visible", widget.Settings.Total);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(35, "\r\n                            ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(36);
                    __builder3.AddAttribute(37, "Name", "Online");
                    __builder3.AddAttribute(38, "ArgumentField", (Expression<Func<Dataset, string>>)(p => p.Argument));
                    __builder3.AddAttribute(39, "ValueField", (Expression<Func<Dataset, int>>)(p => p.Online));
                    __builder3.AddAttribute(40, "Color", System.Drawing.Color.FromArgb(35, 165, 83));
                    __builder3.AddAttribute(41, "Visible", widget.Settings.Online);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(42, "\r\n                            ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxChartAreaSeries<Dataset, string, int>>(43);
                    __builder3.AddAttribute(44, "Name", "Offline");
                    __builder3.AddAttribute(45, "ArgumentField", (Expression<Func<Dataset, string>>)(p => p.Argument));
                    __builder3.AddAttribute(46, "ValueField", (Expression<Func<Dataset, int>>)(p => p.Offline));
                    __builder3.AddAttribute(47, "Color", System.Drawing.Color.FromArgb(220, 53, 69));
                    __builder3.AddAttribute(48, "Visible", widget.Settings.Offline);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public object DataContext { get; set; }

        /// <inheritdoc/>
        public HardwareTreeItem? Data => DataContext as HardwareTreeItem;
        /// <summary>
        /// activeTabIndex backs ActiveTabIndex and starts at 0, the chart tab; widget holds the
        /// latest timeframe and stays null until UpdateWidgets finds one.
        /// </summary>
        int activeTabIndex;
        SubControllerTimeframe? widget;

        /// <summary>
        /// The setter dispatches StateHasChanged through InvokeAsync, which runs it on the
        /// renderer's dispatcher, so a new tab index takes effect on the next render.
        /// </summary>
        int ActiveTabIndex { get => activeTabIndex; set {
                activeTabIndex = value;
                InvokeAsync(StateHasChanged);
        } }

        /// <summary>
        /// Takes the first SubControllerTimeframe among the pushed widgets and ignores every other
        /// type. If none is present it returns false and keeps the previous timeframe; otherwise it
        /// stores the new one, schedules a re-render and returns true.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            var updated = values.OfType<SubControllerTimeframe>().FirstOrDefault();
            if (updated is null) 
            {
                return false;
            }
            widget = updated;
            InvokeAsync(StateHasChanged);
            return true;
        }
    }
}
