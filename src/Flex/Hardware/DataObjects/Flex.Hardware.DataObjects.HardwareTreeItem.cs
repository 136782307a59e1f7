using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// A node of the hardware tree that the vendors' tree builders give. Type has the "source:hardware"
    /// form ("0:Door") that the client matches.
    /// </summary>
    public class HardwareTreeItem
    {
        [JsonProperty(Order = 1)]
        public string Address { get; set; }

        [JsonProperty(Order = 2)]
        public string Description { get; set; }

        [JsonProperty(Order = 3)]
        public virtual string Type => $"{SourceSystem}:{HardwareType}";

        [JsonProperty(Order = 4)]
        public Guid? UniqueKey { get; set; }

        public virtual bool? IsDependent { get; set; }

        public virtual Guid? ParentKey { get; set; }

        public virtual string ParentType { get; set; }

        public virtual string SubType { get; set; }

        [JsonIgnore]
        public virtual int SourceSystem { get; set; }

        [JsonIgnore]
        public virtual string HardwareType { get; set; }

        /// <summary>
        /// An empty filter takes every node; otherwise a node is taken when its address or description
        /// holds one of the filter's (lower case) words.
        /// </summary>
        public virtual bool Include(IEnumerable<string> filter)
        {
            return filter == null || !filter.Any() || filter.Any(p =>
                (Address?.Contains(p, StringComparison.InvariantCultureIgnoreCase) ?? false) ||
                (Description?.Contains(p, StringComparison.InvariantCultureIgnoreCase) ?? false));
        }
    }
}
