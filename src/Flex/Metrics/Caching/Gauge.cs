/*
 * Keeps a rolling history of gauge readings for one named metric, pushing each snapshot's single
 * Value onto a CircularBuffer created with maxValues; Context.Update creates it when a name is
 * first seen and feeds it afterwards.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Gauge : BaseMetric
    {
        public Gauge() : this(100)
        {
        }

        public Gauge(int maxValues) : base(maxValues)
        {
            Values = new CircularBuffer<double>(maxValues);
        }

        public Gauge(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularBuffer<double>(maxValues);
        }

        public CircularBuffer<double> Values { get; }

        public void Update(DataObjects.Gauge gauge)
        {
            Values.PushBack(gauge.Value);
        }
    }
}
