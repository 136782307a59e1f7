/*
 * Renders a dashboard widget for an access area: a chart of Total, Active and In Active counts
 * over a recent timeframe. UpdateWidgets takes the first AccessAreaTimeframe from an incoming
 * batch, stores it and schedules a re-render. BuildRenderTree lays out a tab header and a Card,
 * and nests the other render methods as RenderFragments: RenderContent, then RenderChartContent,
 * then RenderAxisTitle and AddAreaSeries. The chart appears only after a widget has arrived. The
 * widget's Settings decide which series are visible and what the axis title says.
 */
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.Client.Components.Templates.AccessAreas.Widget
{
    [Authorize]
    [DataTemplate("0:AccessArea", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
    public class EventsTimeframe : WidgetItem, ITemplate
    {
        [Parameter]
        public object DataContext { set; get; }

        /// <summary>
        /// Yields null when DataContext is null or of another type.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        private int activeTabIndex = 0;

        /// <summary>
        /// The setter schedules the re-render through InvokeAsync so it can be called off the
        /// renderer's synchronization context; the returned task is discarded.
        /// </summary>
        private int ActiveTabIndex
        {
            get => activeTabIndex;
            set
            {
                activeTabIndex = value;
                _ = InvokeAsync(StateHasChanged);
            }
        }

        private AccessAreaTimeframe widget;

        /// <summary>
        /// Returns false and keeps the previous widget when the batch holds no AccessAreaTimeframe.
        /// When there are several, only the first is used. values itself must not be null, since
        /// OfType throws on null.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            AccessAreaTimeframe newWidget = values.OfType<AccessAreaTimeframe>().FirstOrDefault();

            if (newWidget == null)
                return false;

            widget = newWidget;
            _ = InvokeAsync(StateHasChanged);

            return true;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The method groups become RenderFragment delegates that the child components invoke
            // later, so they read widget at that later render, not now.
            RenderFragment tabs = RenderTabs;
            RenderFragment content = RenderContent;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
            builder.AddAttribute(2, "data-id", "accessarea-eventtimeframe-widget");

            builder.OpenComponent<DxTabs>(3);
            builder.AddAttribute(4, "CssClass", "grid-item-header");
            builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
            // Binds the tab index both ways: a tab click goes through the ActiveTabIndex setter,
            // which stores the value and re-renders.
            builder.AddAttribute(6, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
            builder.AddAttribute(7, "ChildContent", tabs);
            builder.CloseComponent();

            builder.OpenComponent<Card>(11);
            builder.AddAttribute(12, "Class", "grid-item-content");
            builder.AddAttribute(13, "ChildContent", content);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxTab>(8);
            builder.AddAttribute(9, "Text", "timeline view");
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            RenderFragment chartContent = RenderChartContent;

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col");

            // Only one tab exists, so the index normally stays 0. Until UpdateWidgets has supplied
            // data, only the two empty row and col divs render.
            if (ActiveTabIndex == 0 && widget != null)
            {
                builder.OpenComponent<DxChart<AccessAreaTimeframe.Dataset>>(18);
                builder.AddAttribute(19, "Data", widget.Datasets);
                builder.AddAttribute(20, "ChildContent", chartContent);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderChartContent(RenderTreeBuilder builder)
        {
            RenderFragment axisContent = RenderAxisTitle;

            builder.OpenComponent<DxChartLegend>(21);
            builder.AddAttribute(22, "AllowToggleSeries", true);
            builder.CloseComponent();

            builder.OpenComponent<DxChartArgumentAxis>(24);
            builder.AddAttribute(25, "ChildContent", axisContent);
            builder.CloseComponent();

            // Each AddAreaSeries call uses six sequence numbers from its start: 29–34, 36–41 and
            // 43–48, so the three series never collide. widget is non-null here because the chart
            // is only opened when widget != null.
            AddAreaSeries(builder, 29, "Total", p => p.Total, Color.FromArgb(0, 127, 163), widget.Settings.Total);
            AddAreaSeries(builder, 36, "Active", p => p.Active, Color.FromArgb(35, 165, 83), widget.Settings.Active);
            AddAreaSeries(builder, 43, "In Active", p => p.InActive, Color.FromArgb(220, 53, 69), widget.Settings.InActive);
        }

        private void RenderAxisTitle(RenderTreeBuilder builder)
        {
            // Humanizer pluralises by count. For example, Hours 1 and Interval 15 give "Past 1
            // hour in 15 minutes intervals", and Hours 24 and Interval 1 give "Past 24 hours in 1
            // minute intervals".
            string hours = "hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric);
            string interval = "minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric);

            builder.OpenComponent<DxChartAxisTitle>(26);
            builder.AddAttribute(27, "Text", "Past " + hours + " in " + interval + " intervals");
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one area series that plots valueField against the shared Argument label of each
        /// Dataset. It uses sequence through sequence + 5, and visible sets the series' Visible
        /// parameter.
        /// </summary>
        private static void AddAreaSeries(RenderTreeBuilder builder, int sequence, string name, Expression<Func<AccessAreaTimeframe.Dataset, int>> valueField, Color color, bool visible)
        {
            // The chart takes the field as an expression tree rather than a value, so it can read
            // the property from each item of Data.
            Expression<Func<AccessAreaTimeframe.Dataset, string>> argumentField = p => p.Argument;

            builder.OpenComponent<DxChartAreaSeries<AccessAreaTimeframe.Dataset, string, int>>(sequence);
            builder.AddAttribute(sequence + 1, "Name", name);
            builder.AddAttribute(sequence + 2, "ArgumentField", argumentField);
            builder.AddAttribute(sequence + 3, "ValueField", valueField);
            builder.AddAttribute(sequence + 4, "Color", color);
            builder.AddAttribute(sequence + 5, "Visible", visible);
            builder.CloseComponent();
        }
    }
}
