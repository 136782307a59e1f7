using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.DataObjects
{
    public class HardwareTreeCollection<T> : HardwareTreeItem where T : HardwareTreeItem
    {
        /// <summary>
        /// List of HardwareTreeItem objects
        /// </summary>
        [JsonProperty(Order = 5)]
        public virtual IEnumerable<T> Items { get; set; }

        /// <summary>
        /// Determines whether the <see cref="Items" /> property should be serialized.
        /// </summary>
        /// <remarks>
        /// This is a hack, used for serialization: https://www.newtonsoft.com/json/help/html/ConditionalProperties.htm#Advanced
        /// </remarks>
        /// <returns>
        /// True if the <see cref="Items" /> property should be included in the serialization; otherwise,
        /// false.
        /// </returns>
        public bool ShouldSerializeItems()
        {
            // Newtonsoft calls ShouldSerialize plus the property name to decide inclusion. Items
            // is left out when it is null, empty, or the tree is flattened. Any() enumerates Items
            // once.
            return Items != null && Items.Any() && !Flatten;
        }

        /// <summary>
        /// IsCollection method for the HardwareTreeCollection
        /// </summary>
        /// <returns>true</returns>
        [JsonProperty(Order = 7)]
        public virtual bool IsCollection => true;
        
        /// <summary>
        /// Filter collection
        /// </summary>
        [JsonIgnore]
        public HashSet<string> Filter { get; set; }

        /// <summary>
        /// When true, Items is never written, as ShouldSerializeItems shows.
        /// </summary>
        [JsonIgnore]
        public bool Flatten { get; set; }
        
        /// <summary>
        /// Filter, Flatten, Query and Filtering are per-request settings, so they are kept out of
        /// the JSON.
        /// </summary>
        [JsonIgnore]
        public IQueryCollection Query { get; set; }

        [JsonIgnore]
        public IFiltering Filtering { get; set; }

        /// <summary>
        /// SetFiltering method for the HardwareTreeCollection
        /// </summary>
        /// <param name="filter">TreeViewFilter</param>
        /// <param name="flatten">TreeViewFlatBrowse?</param>
        /// <param name="query">Request query parameters</param>
        /// <param name="filtering">IFiltering dependency</param>
        public virtual void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            // The settings are stored before this check, so a collection without children still
            // carries them.
            if (Items == null) 
                return;
            
            // Classes are not covariant, so only children typed as
            // HardwareTreeCollection<HardwareTreeItem> (or its subclasses) are reached. A
            // collection of a narrower item type is skipped.
            foreach (var i in Items.OfType<HardwareTreeCollection<HardwareTreeItem>>()) 
                i.SetFiltering(Filter, Flatten, Query, filtering);
        }

        /// <summary>
        /// SetFiltering method for the HardwareTreeCollection
        /// </summary>
        /// <param name="parent">Parent instance</param>
        public void SetFiltering(HardwareTreeCollection<HardwareTreeItem> parent)
        {
            // Copies all four settings from the parent. A null parent throws
            // NullReferenceException.
            SetFiltering(parent.Filter, parent.Flatten, parent.Query, parent.Filtering);
        }
        
        /// <summary>
        /// SetFiltering method - applies filtering to an enumerable of HardwareTreeCollections.
        /// </summary>
        /// <param name="items"></param>
        protected void SetFiltering(IEnumerable<HardwareTreeCollection<HardwareTreeItem>> items)
        {
            // Applies this instance's own settings, so they must be set first. A null sequence
            // does nothing.
            if (items == null)
                return;
            
            foreach (var i in items)
                i.SetFiltering(Filter, Flatten, Query, Filtering);
        }

        public virtual bool Include()
        {
            // With no Filter every node is included. Otherwise the Include(HashSet) overload
            // decides.
            return Filter == null || Include(Filter);
        }
    }
}
