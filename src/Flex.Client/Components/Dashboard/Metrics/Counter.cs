/*
 * Keeps a counter's recent Count readings in a ring buffer, discarding the oldest once MaxValues
 * readings are held.
 */
using System;
using Flex.Shared.DataObjects.Metrics;

namespace Flex.Client.Components.Dashboard.Metrics
{
    public class Counter : BaseMetric
    {
        public Counter() : this(100)
        {
        }

        public Counter(int maxValues = 100) : base(maxValues)
        {
            // Passes an explicit empty seed. The named constructor gets the same empty buffer
            // through the params default.
            Values = new CircularMetricBuffer<long>(maxValues, Array.Empty<long>());
        }

        public Counter(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularMetricBuffer<long>(maxValues);
        }
        
        public CircularMetricBuffer<long> Values { get; }

        public void Update(Flex.Shared.DataObjects.Metrics.Counter counter)
        {
            this.Values.PushBack(counter.Count);
        }
    }
}
