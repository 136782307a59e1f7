/*
 * Caches a timer as its active sessions plus a nested Histogram of durations and a Meter of rates.
 * A null source histogram or rate is replaced by an empty one, so neither is null after
 * conversion.
 */
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Timer
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }
        public long ActiveSessions { get; set; }
        public Histogram Histogram { get; set; }
        public Meter Rate { get; set; }

        public static implicit operator Timer(TimerMetric metric) => new()
        {
            Name = metric.Name, Unit = metric.Unit, ActiveSessions = metric.ActiveSessions,
            Histogram = metric.Histogram ?? new TimerMetric.HistogramData(), Rate = metric.Rate ?? new TimerMetric.RateData()
        };
    }
}
