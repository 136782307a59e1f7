/*
 * Forms a tree node for hardware: each node can hold child nodes in Items, so a whole hierarchy
 * nests recursively. Most members are virtual so derived node types can override them.
 */
namespace Flex.Client.Workers.DataObjects.Hardware
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;

    public class HardwareTreeItem
    {
        public string Address { get; set; }

        public string Description { get; set; }

        public virtual string Type { get; set; }

        /// <summary>
        /// Nullable; null means no key is set.
        /// </summary>
        public Guid? UniqueKey { get; set; }

        public virtual bool? IsDependent { get; set; }

        /// <summary>
        /// Nullable link to another node's key; null when none is given.
        /// </summary>
        public virtual Guid? ParentKey { get; set; }

        public virtual IEnumerable<HardwareTreeItem> Items { get; set; }

        public virtual string SubType { get; set; }

        public virtual bool IsCollection { get; set; }
    }
}
