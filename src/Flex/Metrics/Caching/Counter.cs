/*
 * Keeps a rolling history of counter totals for one named metric; each Update pushes only the
 * snapshot's Count onto Values, so the snapshot's other fields are not kept.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Counter : BaseMetric
    {
        public Counter() : this(100)
        {

        }

        public Counter(int maxValues = 100) : base(maxValues)
        {
            Values = new CircularBuffer<long>(maxValues);
        }

        public Counter(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularBuffer<long>(maxValues);
        }

        public CircularBuffer<long> Values { get; }

        public void Update(DataObjects.Counter counter)
        {
            Values.PushBack(counter.Count);
        }
    }
}
