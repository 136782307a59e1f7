/*
 * Copies a counter's name, unit and count out of an App.Metrics CounterMetric through an implicit
 * conversion.
 */
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Counter
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }
        public long Count { get; set; }

        public static implicit operator Counter(CounterMetric metric) => new() { Name = metric.Name, Unit = metric.Unit, Count = metric.Count };
    }
}
