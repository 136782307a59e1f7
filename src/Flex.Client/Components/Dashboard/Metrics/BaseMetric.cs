/*
 * Holds what every dashboard metric shares: its display name, unit, owning Context, visibility,
 * and the capacity that subclasses use for their value buffers.
 */
using System.Linq;
using System.Text.Json.Serialization;
using Flex.Shared.DataObjects.Metrics;

namespace Flex.Client.Components.Dashboard.Metrics
{
    public abstract class BaseMetric
    {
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

        /// <summary>
        /// Both JSON serializers skip this property because the owning Context lists this metric,
        /// so serializing it would loop back.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Context Parent { get; set; }

        public int MaxValues { get; }

        public string Name { get; set; }

        public Unit Unit { get; set; }

        /// <summary>
        /// Returns the text before the first '|'; for example, "cpu|host" gives "cpu". Name must be
        /// set first.
        /// </summary>
        public string SimpleName => Name.Split('|').FirstOrDefault();

        public bool IsVisible { get; set; } = true;

    }
}
