using System;
using Flex.Shared.DataObjects.Metrics;

namespace Flex.Client.Components.Dashboard.Metrics
{
    public class Gauge : BaseMetric
    {
        /// <summary>
        /// Defaults to 100 readings, because the int constructor below has no default value.
        /// </summary>
        public Gauge() : this(100)
        {
        }

        /// <summary>
        /// maxValues must be at least 1, or the buffer constructor throws.
        /// </summary>
        public Gauge(int maxValues) : base(maxValues)
        {
            Values = new CircularMetricBuffer<double>(maxValues, Array.Empty<double>());
        }

        public Gauge(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularMetricBuffer<double>(maxValues);
        }

        public CircularMetricBuffer<double> Values { get; }

        public void Update(Flex.Shared.DataObjects.Metrics.Gauge gauge)
        {
            // Each update appends one reading; when full, the oldest is dropped.
            this.Values.PushBack(gauge.Value);
        }
    }
}
