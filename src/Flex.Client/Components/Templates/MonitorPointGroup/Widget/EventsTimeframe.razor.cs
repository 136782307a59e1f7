/*
 * Shows a tabbed chart widget for a monitor point group or secured area. The chart plots event
 * counts over a recent timeframe as three area series: total, active and inactive. The component
 * renders nothing inside its card until UpdateWidgets receives a MonitorPointGroupTimeframe. From
 * then on, each render reads that object's Datasets and Settings to build the chart, its axis
 * title and which series start visible. Changing the tab index or receiving new widget data both
 * request a re-render through InvokeAsync(StateHasChanged).
 */
using System;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.Client.Components.Templates.MonitorPointGroup.Widget;

/// <summary>
/// Registered for both "0:MonitorPointGroup" and "0:SecuredArea" items with 0 as the second
/// argument, where the Status widget uses 1.
/// </summary>
[Authorize]
[DataTemplate("0:MonitorPointGroup", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
[DataTemplate("0:SecuredArea", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
public class EventsTimeframe : WidgetItem, ITemplate
{
    [Parameter] public object DataContext { get; set; }

    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    private int activeTabIndex = 0;
    /// <summary>
    /// Holds the last timeframe data accepted by UpdateWidgets; while it is null the card body
    /// stays empty.
    /// </summary>
    private MonitorPointGroupTimeframe widget;

    /// <summary>
    /// The setter stores the index and schedules a re-render, because the tabs report changes
    /// through ActiveTabIndexChanged rather than by re-rendering this component.
    /// </summary>
    private int ActiveTabIndex
    {
        get => activeTabIndex;
        set
        {
            activeTabIndex = value;
            InvokeAsync(StateHasChanged);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
        builder.AddAttribute(2, "data-id", "monitorpointgroup-eventtimeframe-widget");

        // Only one tab is defined, so the chart branch below depends on index 0 being that tab.
        builder.OpenComponent<DxTabs>(3);
        builder.AddAttribute(4, "CssClass", "grid-item-header");
        builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
        builder.AddAttribute(6, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<DxTab>(8);
            tabs.AddAttribute(9, "Text", "timeline view");
            tabs.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Card>(11);
        builder.AddAttribute(12, "Class", "grid-item-content");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "row");
            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "col");

            // Both the chart tab being selected and data having arrived are required, since the
            // chart reads widget.Datasets and widget.Settings.
            if (ActiveTabIndex == 0 && widget != null)
            {
                content.OpenComponent<DxChart<MonitorPointGroupTimeframe.Dataset>>(18);
                content.AddAttribute(19, "Data", widget.Datasets);
                content.AddAttribute(20, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<DxChartLegend>(21);
                    chart.AddAttribute(22, "AllowToggleSeries", true);
                    chart.CloseComponent();

                    chart.OpenComponent<DxChartArgumentAxis>(24);
                    chart.AddAttribute(25, "ChildContent", (RenderFragment)(axis =>
                    {
                        axis.OpenComponent<DxChartAxisTitle>(26);
                        // For example, Hours = 2 and Interval = 15 give "Past 2 hours in 15
                        // minutes intervals", and Hours = 1 gives "1 hour".
                        axis.AddAttribute(27, "Text",
                            "Past " + "hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric) +
                            " in " + "minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric) +
                            " intervals");
                        axis.CloseComponent();
                    }));
                    chart.CloseComponent();

                    // Each series starts visible or hidden according to its Settings flag; the
                    // legend still lets the user toggle it.
                    AddAreaSeries(chart, 29, "Total", p => p.Total, System.Drawing.Color.FromArgb(0, 127, 163), widget.Settings.Total);
                    AddAreaSeries(chart, 36, "Active", p => p.Active, System.Drawing.Color.FromArgb(35, 165, 83), widget.Settings.Active);
                    AddAreaSeries(chart, 43, "In Active", p => p.InActive, System.Drawing.Color.FromArgb(220, 53, 69), widget.Settings.InActive);
                }));
                content.CloseComponent();
            }

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps the series in a region so its inner sequence numbers 0–5 form their own scope; each
    /// call only needs a distinct outer sequence (29, 36, 43) to avoid collisions.
    /// </summary>
    private static void AddAreaSeries(RenderTreeBuilder builder, int sequence, string name,
        Expression<Func<MonitorPointGroupTimeframe.Dataset, int>> valueField, System.Drawing.Color color, bool visible)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<DxChartAreaSeries<MonitorPointGroupTimeframe.Dataset, string, int>>(0);
        builder.AddAttribute(1, "Name", name);
        builder.AddAttribute(2, "ArgumentField", (Expression<Func<MonitorPointGroupTimeframe.Dataset, string>>)(p => p.Argument));
        builder.AddAttribute(3, "ValueField", valueField);
        builder.AddAttribute(4, "Color", color);
        builder.AddAttribute(5, "Visible", visible);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Widgets Handler
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    public override bool UpdateWidgets(IDashboardWidget[] values)
    {
        // Takes only the first MonitorPointGroupTimeframe in the array; any others, and all other
        // widget types, are ignored.
        var widget = values.OfType<MonitorPointGroupTimeframe>().FirstOrDefault();;
      // Returning false leaves the previously stored widget in place.
      if (widget == null)
      {
          return false;
      }

      this.widget = widget;
      // InvokeAsync runs StateHasChanged on the component's dispatcher, so this works when
      // UpdateWidgets is called from outside the render context.
      InvokeAsync(StateHasChanged);
      return true;
    }
}
