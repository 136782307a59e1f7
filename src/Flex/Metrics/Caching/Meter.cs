/*
 * Keeps a rolling history of rate readings for one named metric. Update flattens either a meter
 * snapshot or the Rate part of a timer snapshot into a MeterValue and pushes it onto Values.
 * MeanRate becomes Mean, and the one, five and fifteen minute rates become Rate1, Rate5 and
 * Rate15.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Meter : BaseMetric
    {
        public Meter() : this(100)
        {

        }

        public Meter(int maxValues) : base(maxValues)
        {
            Values = new CircularBuffer<MeterValue>(maxValues);
        }

        public Meter(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularBuffer<MeterValue>(maxValues);
        }

        public CircularBuffer<MeterValue> Values { get; set; }

        public void Update(DataObjects.Meter meter)
        {
            Values.PushBack(new MeterValue
            {
                Count = meter.Count,
                Mean = meter.MeanRate,
                Rate1 = meter.OneMinuteRate,
                Rate5 = meter.FiveMinuteRate,
                Rate15 = meter.FifteenMinuteRate
            });
        }

        /// <summary>
        /// Called from Timer.Update; it reads every value through timer.Rate, so that part of the
        /// timer snapshot must not be null.
        /// </summary>
        public void Update(DataObjects.Timer timer)
        {
            Values.PushBack(new MeterValue
            {
                Mean = timer.Rate.MeanRate,
                Rate1 = timer.Rate.OneMinuteRate,
                Rate5 = timer.Rate.FiveMinuteRate,
                Rate15 = timer.Rate.FifteenMinuteRate
            });
        }

        /// <summary>
        /// The rates are stored exactly as reported, with no rescaling or conversion between the
        /// time windows.
        /// </summary>
        public class MeterValue
        {
            public long Count { get; set; }
            public double Mean { get; set; }
            public double Rate1 { get; set; }
            public double Rate5 { get; set; }
            public double Rate15 { get; set; }
        }
    }
}
