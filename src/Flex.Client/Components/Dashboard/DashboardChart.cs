/*
 * Renders one metric inside a ChartCol whose size comes from Size, picking the chart component by
 * the metric's runtime type: Counter, Gauge, Histogram, Meter and Timer each map to their own
 * chart, and the metric is passed to it as Data. A null metric or one of any other type leaves the
 * column empty. Update swaps the metric by first clearing it and requesting a render.
 */
using Flex.Client.Components.Dashboard.Metrics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Dashboard;

[Authorize]
public class DashboardChart : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Flex.Client.Components.Dashboard.Metrics.ChartCol>(0);
        __builder.AddAttribute(1, "Size", this.Size);
        // The child content is a delegate that runs when ChartCol renders, so Metric is read at
        // that time and not when this method runs.
        __builder.AddAttribute(2, "ChildContent", (RenderFragment) (__builder2 =>
        {
            // The first case whose type matches wins, and null matches none of them.
            switch (this.Metric)
            {
                case Flex.Client.Components.Dashboard.Metrics.Counter counter:
                    __builder2.OpenComponent<Flex.Client.Components.Dashboard.Metrics.CounterChart>(3);
                    __builder2.AddAttribute(4, "Data", counter);
                    __builder2.CloseComponent();
                    break;
                case Flex.Client.Components.Dashboard.Metrics.Gauge gauge:
                    __builder2.OpenComponent<Flex.Client.Components.Dashboard.Metrics.GaugeChart>(5);
                    __builder2.AddAttribute(6, "Data", gauge);
                    __builder2.CloseComponent();
                    break;
                case Flex.Client.Components.Dashboard.Metrics.Histogram histogram:
                    __builder2.OpenComponent<Flex.Client.Components.Dashboard.Metrics.HistogramChart>(7);
                    __builder2.AddAttribute(8, "Data", histogram);
                    __builder2.CloseComponent();
                    break;
                case Flex.Client.Components.Dashboard.Metrics.Meter meter:
                    __builder2.OpenComponent<Flex.Client.Components.Dashboard.Metrics.MeterChart>(9);
                    __builder2.AddAttribute(10, "Data", meter);
                    __builder2.CloseComponent();
                    break;
                case Flex.Client.Components.Dashboard.Metrics.Timer timer:
                    __builder2.OpenComponent<Flex.Client.Components.Dashboard.Metrics.TimerChart>(11);
                    __builder2.AddAttribute(12, "Data", timer);
                    __builder2.CloseComponent();
                    break;
            }
        }));
        __builder.CloseComponent();
    }

    [Parameter]
    public BaseMetric? Metric { get; set; }

    [Parameter]
    public ChartSize Size { get; set; }

    public void Update(BaseMetric value)
    {
        // Metric is cleared and a render requested before the new value is stored, and nothing
        // here requests a render after the assignment, so the new metric appears only in a render
        // that runs later.
        this.Metric = null;
        this.StateHasChanged();
        this.Metric = value;
    }
}
