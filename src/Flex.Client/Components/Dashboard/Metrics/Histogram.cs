/*
 * Keeps a rolling series of histogram snapshots for the dashboard: each Update copies the
 * statistics of a shared-model histogram, or of a timer's inner histogram, into a new
 * HistogramValue and pushes it onto the Values buffer. Values is read from JSON through the nested
 * ValueConverter, which turns an array of objects with camelCase keys into a fresh buffer, and is
 * written back with the serializer's default handling. The parameterless constructor passes 100 as
 * maxValues, the same number the converter uses when it rebuilds the buffer.
 */
using System.Reflection;
using Flex.Shared.DataObjects.Metrics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// ReSharper disable PossibleNullReferenceException
// ReSharper disable PossibleInvalidCastException

namespace Flex.Client.Components.Dashboard.Metrics
{
    public class Histogram: BaseMetric
    {

        public Histogram()
            : this(100)
        {
        }

        /// <summary>
        /// Values starts empty, built from maxValues and an empty array, and the same maxValues
        /// also goes to the base.
        /// </summary>
        public Histogram(int maxValues) : base(maxValues)
        {
            Values = new CircularMetricBuffer<HistogramValue>(maxValues, Array.Empty<HistogramValue>());
        }

        public Histogram(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            Values = new CircularMetricBuffer<HistogramValue>(maxValues, Array.Empty<HistogramValue>());
        }

        [JsonConverter(typeof(ValueConverter))]
        public CircularMetricBuffer<HistogramValue> Values { get; set; }

        /// <summary>
        /// Copies every statistic field one to one, including Count.
        /// </summary>
        public void Update(Flex.Shared.DataObjects.Metrics.Histogram histogram)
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
                Sum = histogram.Sum,
            });
        }

        /// <summary>
        /// Takes the figures from timer.Histogram; Count is not assigned, so entries pushed here
        /// keep the default 0.
        /// </summary>
        public void Update(Flex.Shared.DataObjects.Metrics.Timer timer)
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
                Sum = timer.Histogram.Sum,
            });
        }

        /// <summary>
        /// One snapshot of the statistics, the element type stored in Values.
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

        public class ValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                // Matches the buffer type and any type assignable to it.
                return typeof(CircularMetricBuffer<HistogramValue>).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
            }

            public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                // Only a JSON array is read; any other token makes ReadJson return null.
                if (reader.TokenType == JsonToken.StartArray)
                {
                    // Each array element must supply every listed key, mapped by camelCase name to
                    // the matching property; Count is cast to long and the rest to double.
                    var actions = JArray.Load(reader)
                        .Select(p => new HistogramValue()
                        {
                            Count = (long) p["count"],
                            LastValue = (double) p["lastValue"],
                            Max = (double) p["max"],
                            Mean = (double) p["mean"],
                            Median = (double) p["median"],
                            Min = (double) p["min"],
                            Percentile75 = (double) p["percentile75"],
                            Percentile95 = (double) p["percentile95"],
                            Percentile98 = (double) p["percentile98"],
                            Percentile99 = (double) p["percentile99"],
                            Percentile999 = (double) p["percentile999"],
                            StdDev = (double) p["stdDev"],
                            Sum = (double) p["sum"]
                        })
                        .ToArray();
                    // The rebuilt buffer is created with 100 regardless of the maxValues the
                    // owning Histogram was made with.
                    return new CircularMetricBuffer<HistogramValue>(100, actions);
                }

                return null;
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                // Writing hands the buffer back to the serializer unchanged, so its output shape
                // follows the buffer's own serialization.
                serializer.Serialize(writer, value);
            }
        }
    }

}
