namespace Flex.Client.Components.Dashboard.Metrics;

/// <summary>
/// Enumerates what counters from <see cref="HistogramCounters"/> should be shown in a chart.
/// </summary>
public enum HistogramChartType
{
    /// <summary>
    /// The chart will show <see cref="HistogramCounters"/>.Count
    /// </summary>
    Count,
    /// <summary>
    /// The chart will show <see cref="HistogramCounters"/>.LastValue
    /// </summary>
    LastValue,
    /// <summary>
    /// The chart will show <see cref="HistogramCounters"/>.Min and <see cref="HistogramCounters"/>.Max
    /// </summary>
    MinMax,
    /// <summary>
    /// The chart will show: <see cref="HistogramCounters"/>.P50 - <see cref="HistogramCounters"/>.P90
    /// </summary>
    Percentiles
}
