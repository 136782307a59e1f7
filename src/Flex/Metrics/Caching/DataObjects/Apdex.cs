/*
 * Holds a flat copy of one Apdex metric from an App.Metrics JSON snapshot. The implicit conversion
 * copies name, unit, the satisfied, tolerating and frustrating counts, the sample size and the
 * score, field by field.
 */
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Caching.DataObjects
{
    public class Apdex
    {
        public string Name { get; set; }
        public Unit Unit { get; set; }
        public int Frustrating { get; set; }
        public int SampleSize { get; set; }
        public int Satisfied { get; set; }
        public double Score { get; set; }
        public int Tolerating { get; set; }

        public static implicit operator Apdex(ApdexMetric metric) => new()
        {
            Name = metric.Name, Unit = metric.Unit, Frustrating = metric.Frustrating, SampleSize = metric.SampleSize,
            Satisfied = metric.Satisfied, Score = metric.Score, Tolerating = metric.Tolerating
        };
    }
}
