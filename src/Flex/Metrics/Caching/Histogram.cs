/*
 * Keeps a rolling history of histogram summaries for one named metric. Each Update flattens a
 * snapshot into a new HistogramValue and pushes it onto Values. One overload takes a histogram
 * snapshot from Context.Update. The other takes the histogram part of a timer snapshot and is
 * called by Timer.Update, so one history type serves both standalone histograms and timer
 * durations.
 */
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Histogram : BaseMetric
    {
        public Histogram() : this(100)
        {
        }

        public Histogram(int maxValues) : base(maxValues)
        {
            Values = new CircularBuffer<HistogramValue>(maxValues);
        }

        public Histogram(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularBuffer<HistogramValue>(maxValues);
        }

        public CircularBuffer<HistogramValue> Values { get; set; }

        /// <summary>
        /// Copies all thirteen statistics, including the sample Count, into a new object, so each
        /// entry is independent of the snapshot.
        /// </summary>
        public void Update(DataObjects.Histogram histogram)
        {
            Values.PushBack(new HistogramValue
            {
                Count = histogram.Count,
                LastValue = histogram.LastValue,
                Max = histogram.Max,
                Mean = histogram.Mean,
                Min = histogram.Min,
                Median = histogram.Median,
                Percentile75 = histogram.Percentile75,
                Percentile95 = histogram.Percentile95,
                Percentile98 = histogram.Percentile98,
                Percentile99 = histogram.Percentile99,
                Percentile999 = histogram.Percentile999,
                StdDev = histogram.StdDev,
                Sum = histogram.Sum
            });
        }

        /// <summary>
        /// Reads every value through timer.Histogram, so a timer snapshot whose Histogram is null
        /// throws NullReferenceException here before anything is pushed.
        /// </summary>
        public void Update(DataObjects.Timer timer)
        {
            Values.PushBack(new HistogramValue
            {
                LastValue = timer.Histogram.LastValue,
                Max = timer.Histogram.Max,
                Mean = timer.Histogram.Mean,
                Min = timer.Histogram.Min,
                Median = timer.Histogram.Median,
                Percentile75 = timer.Histogram.Percentile75,
                Percentile95 = timer.Histogram.Percentile95,
                Percentile98 = timer.Histogram.Percentile98,
                Percentile99 = timer.Histogram.Percentile99,
                Percentile999 = timer.Histogram.Percentile999,
                StdDev = timer.Histogram.StdDev,
                Sum = timer.Histogram.Sum
            });
        }

        /// <summary>
        /// A plain holder, so the buffer stores values detached from the snapshot types. Percentile
        /// fields follow App.Metrics quantile naming; for example, Percentile999 holds the 99.9th
        /// percentile and Percentile75 the 75th.
        /// </summary>
        public class HistogramValue
        {
            public long Count { get; set; }
            public double LastValue { get; set; }
            public double Max { get; set; }
            public double Mean { get; set; }
            public double Median { get; set; }
            public double Min { get; set; }
            public double Percentile75 { get; set; }
            public double Percentile95 { get; set; }
            public double Percentile98 { get; set; }
            public double Percentile99 { get; set; }
            public double Percentile999 { get; set; }
            public double StdDev { get; set; }
            public double Sum { get; set; }
        }
    }
}
