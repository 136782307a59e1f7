/*
 * Caches a meter's total count and its mean, one-, five- and fifteen-minute rates. These come from
 * an App.Metrics MeterMetric or from a timer's rate data.
 */
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Meter
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }
        public long Count { get; set; }
        public double MeanRate { get; set; }
        public double OneMinuteRate { get; set; }
        public double FiveMinuteRate { get; set; }
        public double FifteenMinuteRate { get; set; }

        public static implicit operator Meter(MeterMetric metric) => new()
        {
            Name = metric.Name, Unit = metric.Unit, Count = metric.Count, MeanRate = metric.MeanRate,
            OneMinuteRate = metric.OneMinuteRate, FiveMinuteRate = metric.FiveMinuteRate, FifteenMinuteRate = metric.FifteenMinuteRate
        };

        /// <summary>
        /// The rates of a timer.
        /// </summary>
        public static implicit operator Meter(TimerMetric.RateData data) => new()
        {
            MeanRate = data.MeanRate, OneMinuteRate = data.OneMinuteRate, FiveMinuteRate = data.FiveMinuteRate, FifteenMinuteRate = data.FifteenMinuteRate
        };
    }
}
