/*
 * Keeps a rolling history of Apdex snapshots for one named metric. Context.Update creates an
 * instance the first time a name appears and then calls Update once per snapshot. Update copies
 * the five reported fields into a new ApdexValues and pushes it onto Values, a CircularBuffer
 * created with the same maxValues that is passed to BaseMetric.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;
using Flex.Metrics.Reporting.SignalR;

namespace Flex.Metrics.Caching
{
    public class Apdex : BaseMetric
    {
        public Apdex() : this(100)
        {

        }

        public Apdex(int maxValues) : base(maxValues)
        {
            Values = new CircularBuffer<ApdexValues>(maxValues);
        }

        public Apdex(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularBuffer<ApdexValues>(maxValues);
        }

        public CircularBuffer<ApdexValues> Values { get; set; }

        /// <summary>
        /// Builds a separate ApdexValues from the snapshot's fields, so later changes to the
        /// snapshot object do not alter the stored history.
        /// </summary>
        public void Update(DataObjects.Apdex apdex)
        {
            Values.PushBack(new ApdexValues
            {
                Frustrating = apdex.Frustrating,
                SampleSize = apdex.SampleSize,
                Satisfied = apdex.Satisfied,
                Score = apdex.Score,
                Tolerating = apdex.Tolerating
            });
        }

        public class ApdexValues
        {
            public int Frustrating { get; set; }
            public int SampleSize { get; set; }
            public int Satisfied { get; set; }
            public double Score { get; set; }
            public int Tolerating { get; set; }
        }
    }
}
