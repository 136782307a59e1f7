/*
 * Keeps a rolling series of rate snapshots: each Update turns a shared-model meter, or a timer's
 * Rate, into a MeterValue pushed onto Values, and the nested ValueConverter rebuilds Values from a
 * JSON array.
 */
using System.Reflection;
using Flex.Shared.DataObjects.Metrics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Dashboard.Metrics;

public class Meter : BaseMetric
{
    public Meter()
        : this(100)
    {
    }

    public Meter(int maxValues) : base(maxValues)
    {
        Values = new CircularMetricBuffer<MeterValue>(maxValues, Array.Empty<MeterValue>());
    }

    public Meter(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
    {
        Values = new CircularMetricBuffer<MeterValue>(maxValues, Array.Empty<MeterValue>());
    }

    [JsonConverter(typeof(ValueConverter))]
    public CircularMetricBuffer<MeterValue> Values { get; set; }
    /// <summary>
    /// Renames the source fields: MeanRate goes to Mean, and the one, five and fifteen minute rates
    /// go to Rate1, Rate5 and Rate15.
    /// </summary>
    public void Update(Flex.Shared.DataObjects.Metrics.Meter meter)
    {
        var meterValue = new MeterValue
        {
            Count = meter.Count,
            Mean = meter.MeanRate,
            Rate1 = meter.OneMinuteRate,
            Rate5 = meter.FiveMinuteRate,
            Rate15 = meter.FifteenMinuteRate
        };

        Values.PushBack(meterValue);
    }

    /// <summary>
    /// Reads timer.Rate; Count is not assigned here, so these entries keep 0.
    /// </summary>
    public void Update(Flex.Shared.DataObjects.Metrics.Timer timer)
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
    /// One rate snapshot, the element type stored in Values.
    /// </summary>
    public class MeterValue
    {
        public long Count { get; set; }

        public double Mean { get; set; }

        public double Rate1 { get; set; }
        public double Rate5 { get; set; }
        public double Rate15 { get; set; }
    }

    public class ValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(CircularMetricBuffer<MeterValue>).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                // Mean is cast to a nullable double and falls back to 0 when its value is null,
                // while count and the three rate keys are cast directly.
                var actions = JArray.Load(reader)
                    .Select(p => new MeterValue
                    {
                        Count = (long) p["count"],
                        Mean = (double?) p["mean"] ?? 0,
                        Rate1 = (double) p["rate1"],
                        Rate5 = (double) p["rate5"],
                        Rate15 = (double) p["rate15"]
                    })
                    .ToArray();
                // As in the histogram converter, the buffer is rebuilt with 100 whatever maxValues
                // the Meter was given.
                return new CircularMetricBuffer<MeterValue>(100, actions);
            }

            // Any token other than an array start yields null.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
