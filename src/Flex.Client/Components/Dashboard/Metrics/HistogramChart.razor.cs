/*
 * Renders a histogram metric as a DevExpress chart whose points pair an integer X with a histogram
 * value record. BuildRenderTree passes Data.Values to the chart and defers its contents to
 * BuildChartContent. That method adds a title, a legend, then one named pane per enabled Show
 * flag, followed by that flag's area series. Pane names given to AddPane and AddAreaSeries must
 * match for a series to land in its pane.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public class HistogramChart : ComponentBase
{
    private static readonly Expression<Func<Point<Histogram.HistogramValue>, int>> ArgumentField = p => p.X;

    /// <summary>
    /// Given to every series as child content, this declares an argument axis with its labels
    /// turned off, so X values are not printed under the panes.
    /// </summary>
    private static readonly RenderFragment HiddenArgumentAxisLabels = axisBuilder =>
    {
        axisBuilder.OpenComponent<DxChartArgumentAxis>(0);
        axisBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.OpenComponent<DxChartAxisLabel>(0);
            labelBuilder.AddAttribute(1, "Visible", false);
            labelBuilder.CloseComponent();
        }));
        axisBuilder.CloseComponent();
    };

    [Parameter] public Histogram? Data { get; set; }
    [Parameter] public bool ShowCount { get; set; } = true;
    [Parameter] public bool ShowLastValue { get; set; } = true;
    [Parameter] public bool ShowMinMax { get; set; } = true;
    [Parameter] public bool ShowPercentiles { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxChart<Point<Histogram.HistogramValue>>>(0);
        builder.AddAttribute(1, "Data", Data.Values);
        // The method group becomes a RenderFragment, so the chart content is built when the chart
        // renders its child content, reading the parameter values current at that time.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildChartContent);
        builder.CloseComponent();
    }

    private void BuildChartContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxChartTitle>(0);
        builder.AddAttribute(1, "Text", Data.SimpleName);
        builder.CloseComponent();

        builder.OpenComponent<DxChartLegend>(2);
        builder.AddAttribute(3, "Position", RelativePosition.Outside);
        builder.AddAttribute(4, "VerticalAlignment", VerticalEdge.Bottom);
        builder.AddAttribute(5, "AllowToggleSeries", true);
        builder.CloseComponent();

        // Panes are emitted before any series, so each pane name already exists when a series
        // refers to it. AddPane uses two sequence numbers, hence the step of two from 6 through
        // 13.
        if (ShowCount)
            AddPane(builder, 6, "CountPane");
        if (ShowLastValue)
            AddPane(builder, 8, "LastValuePane");
        if (ShowMinMax)
            AddPane(builder, 10, "MinMaxPane");
        if (ShowPercentiles)
            AddPane(builder, 12, "PercentilesPane");

        if (ShowCount)
        {
            AddAreaSeries(builder, 14, "Count", "CountPane", p => p.Y.Count);
        }
        if (ShowLastValue)
        {
            AddAreaSeries(builder, 15, "Last Value", "LastValuePane", p => p.Y.LastValue);
        }
        if (ShowMinMax)
        {
            // Max starts hidden, as 99.9% does below. Because the legend allows toggling series, a
            // user can still show it from its legend entry.
            AddAreaSeries(builder, 16, "Max", "MinMaxPane", p => p.Y.Max, visible: false);
            AddAreaSeries(builder, 17, "Mean", "MinMaxPane", p => p.Y.Mean);
            AddAreaSeries(builder, 18, "Min", "MinMaxPane", p => p.Y.Min);
            AddAreaSeries(builder, 19, "Std Dev", "MinMaxPane", p => p.Y.StdDev);
        }
        if (ShowPercentiles)
        {
            AddAreaSeries(builder, 20, "75%", "PercentilesPane", p => p.Y.Percentile75);
            AddAreaSeries(builder, 21, "95%", "PercentilesPane", p => p.Y.Percentile95);
            AddAreaSeries(builder, 22, "98%", "PercentilesPane", p => p.Y.Percentile98);
            AddAreaSeries(builder, 23, "99%", "PercentilesPane", p => p.Y.Percentile99);
            AddAreaSeries(builder, 24, "99.9%", "PercentilesPane", p => p.Y.Percentile999, visible: false);
        }
    }

    private static void AddPane(RenderTreeBuilder builder, int sequence, string name)
    {
        builder.OpenComponent<DxChartPane>(sequence);
        builder.AddAttribute(sequence + 1, "Name", name);
        builder.CloseComponent();
    }

    private static void AddAreaSeries(
        RenderTreeBuilder builder,
        int sequence,
        string name,
        string pane,
        Expression<Func<Point<Histogram.HistogramValue>, double>> valueField,
        bool visible = true)
    {
        // The region gives each series its own sequence-number scope. The inner numbers 0 to 6 can
        // then repeat across calls, while the outer numbers 14 to 24 keep each series distinct
        // when diffing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<DxChartAreaSeries<Point<Histogram.HistogramValue>, int, double>>(0);
        builder.AddAttribute(1, "Name", name);
        builder.AddAttribute(2, "Pane", pane);
        // Visible is written only when false; otherwise no Visible attribute is set. Skipping
        // number 3 is allowed, since sequence numbers only need to increase.
        if (!visible)
            builder.AddAttribute(3, "Visible", false);
        builder.AddAttribute(4, "ValueField", valueField);
        builder.AddAttribute(5, "ArgumentField", ArgumentField);
        builder.AddAttribute(6, "ChildContent", HiddenArgumentAxisLabels);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
