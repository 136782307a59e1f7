/*
 * Holds the state shared by the cached metric kinds: name, unit, a visibility flag, and the
 * history size that each subclass also passes to its CircularBuffer constructors.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public abstract class BaseMetric
    {
        public bool IsVisible { get; set; } = true;

        public BaseMetric(int maxValues = 100)
        {
            MaxValues = maxValues;
        }

        public BaseMetric(string name, Unit unit, int maxValues = 100)
        {
            MaxValues = maxValues;
            Name = name;
            Unit = unit;
        }

        public int MaxValues { get; }
        public string Name { get; set; }
        public Unit Unit { get; set; }
    }
}
