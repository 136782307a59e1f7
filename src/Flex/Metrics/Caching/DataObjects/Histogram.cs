/*
 * Caches one histogram's statistics: count, last value, min, max, mean, median, standard
 * deviation, sum and five percentiles. They are copied from an App.Metrics HistogramMetric, or
 * from a timer's duration data when a Timer is converted.
 */
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Histogram
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }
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

        public static implicit operator Histogram(HistogramMetric metric) => new()
        {
            Name = metric.Name, Unit = metric.Unit, Count = metric.Count, LastValue = metric.LastValue, Max = metric.Max,
            Mean = metric.Mean, Median = metric.Median, Min = metric.Min, Percentile75 = metric.Percentile75,
            Percentile95 = metric.Percentile95, Percentile98 = metric.Percentile98, Percentile99 = metric.Percentile99,
            Percentile999 = metric.Percentile999, StdDev = metric.StdDev, Sum = metric.Sum
        };

        /// <summary>
        /// The durations of a timer.
        /// </summary>
        public static implicit operator Histogram(TimerMetric.HistogramData data) => new()
        {
            LastValue = data.LastValue, Max = data.Max, Mean = data.Mean, Median = data.Median, Min = data.Min,
            Percentile75 = data.Percentile75, Percentile95 = data.Percentile95, Percentile98 = data.Percentile98,
            Percentile99 = data.Percentile99, Percentile999 = data.Percentile999, StdDev = data.StdDev, Sum = data.Sum
        };
    }
}
