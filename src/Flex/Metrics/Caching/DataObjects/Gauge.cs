using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Gauge
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }

        /// <summary>
        /// NaN when the gauge had no value.
        /// </summary>
        public double Value { get; set; }

        public static implicit operator Gauge(GaugeMetric metric) => new() { Name = metric.Name, Unit = metric.Unit, Value = metric.Value ?? double.NaN };
    }
}
