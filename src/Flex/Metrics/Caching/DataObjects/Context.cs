/*
 * Holds one snapshot context as plain lists of the cached data objects, in the shape that the
 * caching Context.Update reads. It is built from the formatter's MetricsContext by an implicit
 * conversion that converts each metric in turn.
 */
using System.Collections.Generic;
using System.Linq;
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    /// <summary>
    /// One context of a metrics snapshot, taken from the JSON formatter's context.
    /// </summary>
    public class Context
    {
        public string Name { get; set; }
        public List<Apdex> ApdexScores { get; set; } = new();
        public List<Counter> Counters { get; set; } = new();
        public List<Gauge> Gauges { get; set; } = new();
        public List<Histogram> Histograms { get; set; } = new();
        public List<Meter> Meters { get; set; } = new();
        public List<Timer> Timers { get; set; } = new();

        /// <summary>
        /// A null metric list in the source becomes an empty list, so every list here is non-null
        /// after conversion and Update can iterate them without checks. Each item goes through its
        /// own type's implicit conversion.
        /// </summary>
        public static implicit operator Context(MetricsContext context) => new()
        {
            Name = context.Context,
            ApdexScores = (context.ApdexScores ?? Enumerable.Empty<ApdexMetric>()).Select(p => (Apdex)p).ToList(),
            Counters = (context.Counters ?? Enumerable.Empty<CounterMetric>()).Select(p => (Counter)p).ToList(),
            Gauges = (context.Gauges ?? Enumerable.Empty<GaugeMetric>()).Select(p => (Gauge)p).ToList(),
            Histograms = (context.Histograms ?? Enumerable.Empty<HistogramMetric>()).Select(p => (Histogram)p).ToList(),
            Meters = (context.Meters ?? Enumerable.Empty<MeterMetric>()).Select(p => (Meter)p).ToList(),
            Timers = (context.Timers ?? Enumerable.Empty<TimerMetric>()).Select(p => (Timer)p).ToList()
        };
    }
}
