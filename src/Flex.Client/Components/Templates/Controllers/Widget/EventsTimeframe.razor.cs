/*
 * Renders a dashboard widget for a controller, registered for both the "0:Controller" and
 * "1:Controller" templates. It charts Total, Online and Offline counts over a recent timeframe.
 * UpdateWidgets pulls the first ControllerTimeframe out of an incoming batch, keeps it in widget
 * and schedules a re-render. BuildRenderTree emits a tab header and a Card whose content is
 * produced by nested RenderFragments: RenderContent, RenderChartContent, RenderAxisTitle and
 * AddAreaSeries. The chart is built only once a widget has been received, and its Settings flags
 * choose which series show.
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

namespace Flex.Client.Components.Templates.Controllers.Widget
{
    [Authorize]
    [DataTemplate("0:Controller", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
    [DataTemplate("1:Controller", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
    public class EventsTimeframe : WidgetItem, ITemplate
    {
        [Parameter]
        public object DataContext { set; get; }

        /// <summary>
        /// Null when DataContext is null or not a HardwareTreeItem.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        private int activeTabIndex = 0;

        /// <summary>
        /// Setting the index stores it and queues StateHasChanged via InvokeAsync, so the setter is
        /// usable from outside the renderer's context. The task is not awaited.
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

        private ControllerTimeframe widget;

        /// <summary>
        /// A batch without any ControllerTimeframe leaves widget untouched and returns false.
        /// Otherwise the first match replaces it and true is returned. A null values array throws
        /// inside OfType.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            ControllerTimeframe newWidget = values.OfType<ControllerTimeframe>().FirstOrDefault();

            if (newWidget == null)
                return false;

            widget = newWidget;
            _ = InvokeAsync(StateHasChanged);

            return true;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Converting the method groups to RenderFragment defers their work until DxTabs and
            // Card render their child content, at which point they read the current widget.
            RenderFragment tabs = RenderTabs;
            RenderFragment content = RenderContent;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
            builder.AddAttribute(2, "data-id", "controller-eventtimeframe-widget");

            builder.OpenComponent<DxTabs>(3);
            builder.AddAttribute(4, "CssClass", "grid-item-header");
            builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
            // A tab change reported by DxTabs flows back into ActiveTabIndex, whose setter
            // re-renders this component.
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

            // With a single tab, the index stays 0. Before the first successful UpdateWidgets,
            // widget is null and the card shows only the empty nested divs.
            if (ActiveTabIndex == 0 && widget != null)
            {
                builder.OpenComponent<DxChart<ControllerTimeframe.Dataset>>(18);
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

            // The starting sequences 29, 36 and 43 reserve 29–34, 36–41 and 43–48 for the three
            // series' six numbers each. widget cannot be null here because this fragment is only
            // passed to a chart opened after a null check.
            AddAreaSeries(builder, 29, "Total", p => p.Total, Color.FromArgb(0, 127, 163), widget.Settings.Total);
            AddAreaSeries(builder, 36, "Online", p => p.Online, Color.FromArgb(35, 165, 83), widget.Settings.Online);
            AddAreaSeries(builder, 43, "Offline", p => p.Offline, Color.FromArgb(220, 53, 69), widget.Settings.Offline);
        }

        private void RenderAxisTitle(RenderTreeBuilder builder)
        {
            // ToQuantity with Numeric output prefixes the count and pluralises the word. For
            // example, Hours 12 and Interval 30 give "Past 12 hours in 30 minutes intervals".
            string hours = "hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric);
            string interval = "minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric);

            builder.OpenComponent<DxChartAxisTitle>(26);
            builder.AddAttribute(27, "Text", "Past " + hours + " in " + interval + " intervals");
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a DxChartAreaSeries keyed by the Dataset's string Argument and an int value
        /// selected by valueField. The component and its five attributes take the numbers sequence
        /// to sequence + 5.
        /// </summary>
        private static void AddAreaSeries(RenderTreeBuilder builder, int sequence, string name, Expression<Func<ControllerTimeframe.Dataset, int>> valueField, Color color, bool visible)
        {
            // Passed as an expression tree so the chart can pull Argument from each Dataset in
            // Data itself.
            Expression<Func<ControllerTimeframe.Dataset, string>> argumentField = p => p.Argument;

            builder.OpenComponent<DxChartAreaSeries<ControllerTimeframe.Dataset, string, int>>(sequence);
            builder.AddAttribute(sequence + 1, "Name", name);
            builder.AddAttribute(sequence + 2, "ArgumentField", argumentField);
            builder.AddAttribute(sequence + 3, "ValueField", valueField);
            builder.AddAttribute(sequence + 4, "Color", color);
            builder.AddAttribute(sequence + 5, "Visible", visible);
            builder.CloseComponent();
        }
    }
}
