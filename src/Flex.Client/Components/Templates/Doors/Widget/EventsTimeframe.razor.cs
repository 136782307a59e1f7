/*
 * Renders a dashboard widget for a door or elevator tree item that charts access event counts over
 * a recent time window as area series. A host pushes dashboard data through UpdateWidgets, which
 * stores the first DoorTimeframe found and requests a re-render. BuildRenderTree then draws a tab
 * strip and a card; the chart inside the card appears only while tab 0 is active and data has
 * arrived. BuildChartContent fills the chart with a legend, an axis title built from the widget
 * settings, and five series added through AddAreaSeries, each shown or hidden by its matching
 * settings flag.
 */
using System.Drawing;
using System.Linq.Expressions;
using DevExpress.Blazor;
using Flex.Client.Components.Dashboard.Widgets;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Dashboard;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Templates.Doors.Widget;

/// <summary>
/// The same component is registered under three template keys in the HardwareTreeItemWidget
/// category, so door and elevator items share it.
/// </summary>
[Authorize]
[DataTemplate("0:Door", 0, Category = "HardwareTreeItemWidget", Component = typeof(EventsTimeframe))]
[DataTemplate("1:Door", 0, Category = "HardwareTreeItemWidget", Component = typeof(EventsTimeframe))]
[DataTemplate("0:Elevator", 0, Category = "HardwareTreeItemWidget", Component = typeof(EventsTimeframe))]
public class EventsTimeframe : WidgetItem, ITemplate
{
    [Parameter]
    public object DataContext { get; set; }

    /// <summary>
    /// Null when DataContext holds anything other than a HardwareTreeItem.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    /// <summary>
    /// Tab Index for this widget
    /// </summary>
    private int activeTabIndex;
    /// <summary>
    /// Setting the index from the tab strip's callback also queues a re-render through InvokeAsync,
    /// so the card below switches its content.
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
    /// <summary>
    /// Latest timeframe data; it stays null until UpdateWidgets receives one, and while it is null
    /// the chart is not rendered.
    /// </summary>
    private DoorTimeframe widget;

    public override bool UpdateWidgets(IDashboardWidget[] values)
    {
        var widgetList = values.OfType<DoorTimeframe>();

        var find = widgetList.FirstOrDefault();

        // When no DoorTimeframe is among the values, the previous widget is kept unchanged; the
        // method returns false on both paths.
        if (find == null)
            return false;

        widget = find;

        // StateHasChanged is dispatched through InvokeAsync so it runs on the component's renderer
        // context whatever thread calls UpdateWidgets.
        InvokeAsync(StateHasChanged);

        return false;
    }

    [Inject]
    private ILogger<EventsTimeframe> Logger { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
        builder.AddAttribute(2, "data-id", "door-eventtimeframe-widget");

        builder.OpenComponent<DxTabs>(3);
        builder.AddAttribute(4, "CssClass", "grid-item-header");
        builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
        builder.AddAttribute(6, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => { ActiveTabIndex = value; }));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<DxTab>(8);
            tabs.AddAttribute(9, "Text", "timeline view");
            tabs.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(10, "\r\n\r\n    ");

        builder.OpenComponent<Card>(11);
        builder.AddAttribute(12, "Class", "grid-item-content");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "row");
            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "col");

            // Only one tab exists, so index 0 is the timeline view; the widget check also
            // guarantees that BuildChartContent can dereference widget and its Settings.
            if (ActiveTabIndex == 0 && widget != null)
            {
                content.OpenComponent<DxChart<DoorTimeframe.Dataset>>(18);
                content.AddAttribute(19, "Data", widget.Datasets);
                content.AddAttribute(20, "ChildContent", (RenderFragment)BuildChartContent);
                content.CloseComponent();
            }

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildChartContent(RenderTreeBuilder chart)
    {
        chart.OpenComponent<DxChartLegend>(21);
        chart.AddAttribute(22, "AllowToggleSeries", true);
        chart.CloseComponent();

        chart.AddMarkupContent(23, "\r\n\r\n                            ");

        chart.OpenComponent<DxChartArgumentAxis>(24);
        chart.AddAttribute(25, "ChildContent", (RenderFragment)(axis =>
        {
            axis.OpenComponent<DxChartAxisTitle>(26);
            // Humanizer pluralizes each unit with a numeric count, so Hours 24 and Interval 1 give
            // "Past 24 hours in 1 minute intervals".
            axis.AddAttribute(27, "Text",
                $"Past {"hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric)} in {"minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric)} intervals");
            axis.CloseComponent();
        }));
        chart.CloseComponent();

        chart.AddMarkupContent(28, "\r\n\r\n                            ");
        // Each AddAreaSeries call uses six sequence numbers, so this one takes 29 to 34 and the
        // next markup takes 35; later series start at 36, 43, 50 and 57, a step of seven.
        AddAreaSeries(chart, 29, "Total", p => p.Total, Color.FromArgb(0, 127, 163), widget.Settings.Total);
        chart.AddMarkupContent(35, "\r\n                            ");
        AddAreaSeries(chart, 36, "Granted", p => p.Granted, Color.FromArgb(35, 165, 83), widget.Settings.Granted);
        chart.AddMarkupContent(42, "\r\n                            ");
        AddAreaSeries(chart, 43, "Denied", p => p.Denied, Color.FromArgb(255, 152, 0), widget.Settings.Denied);
        chart.AddMarkupContent(49, "\r\n                            ");
        AddAreaSeries(chart, 50, "Forced", p => p.Forced, Color.FromArgb(220, 53, 69), widget.Settings.Forced);
        chart.AddMarkupContent(56, "\r\n                            ");
        AddAreaSeries(chart, 57, "Held", p => p.Held, Color.FromArgb(251, 115, 116), widget.Settings.Held);
    }

    /// <summary>
    /// Adds one area series that takes its x value from the Dataset's Argument and its y value from
    /// the given int property; callers must leave sequence through sequence + 5 free.
    /// </summary>
    private static void AddAreaSeries(RenderTreeBuilder builder, int sequence, string name,
        Expression<Func<DoorTimeframe.Dataset, int>> valueField, Color color, bool visible)
    {
        builder.OpenComponent<DxChartAreaSeries<DoorTimeframe.Dataset, string, int>>(sequence);
        builder.AddAttribute(sequence + 1, "Name", name);
        builder.AddAttribute(sequence + 2, "ArgumentField", (Expression<Func<DoorTimeframe.Dataset, string>>)(p => p.Argument));
        builder.AddAttribute(sequence + 3, "ValueField", valueField);
        builder.AddAttribute(sequence + 4, "Color", color);
        // Visible comes from the matching settings flag, so a series turned off in settings starts
        // hidden.
        builder.AddAttribute(sequence + 5, "Visible", visible);
        builder.CloseComponent();
    }
}
