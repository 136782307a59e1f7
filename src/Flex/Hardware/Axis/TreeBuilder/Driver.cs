/*
 * Represents the top driver node, which groups this source's controllers under the description
 * "Axis Controllers". SetFiltering stores the filter settings and pushes them down to every
 * controller, so it must run before Items or Include give filtered results. When the driver itself
 * is excluded, Items lifts the controllers' doors up in place of the controllers.
 */
using Flex.Hardware.DataObjects;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Axis.TreeBuilder
{
    public class Driver : HardwareTreeCollection<HardwareTreeItem>
    {
        public Driver()
        {
            Description = "Axis Controllers";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Driver";
        }
        [JsonIgnore]
        public IEnumerable<Controller> Controllers { get; set; }
        public override IEnumerable<HardwareTreeItem> Items
        {
            // If the driver itself is included, controllers are its children; otherwise their
            // items are lifted up one level. A driver without controllers has no children.
            get => 
                Controllers is null ? Enumerable.Empty<HardwareTreeItem>() :
                Include()? Controllers : 
                Controllers.SelectMany(p => p.Items);
            // Assignments are ignored; children are always derived from Controllers.
            set{ }
        }

        /// <summary>
        /// Controllers need their own copy because Controller.Items reads its Filter and
        /// Controller.Include reads its Flatten.
        /// </summary>
        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;
            // Without controllers, only the driver's own settings are kept.
            if (Controllers is null) return;
            foreach(var controller in Controllers) controller.SetFiltering(filter, flatten, query, filtering);
        }
        /// <summary>
        /// Unlike Controller.Include, Flatten is not consulted here, so the driver stays visible
        /// whenever any controller does.
        /// </summary>
        public override bool Include(IEnumerable<string> filter)
        {
            var includeSelf = base.Include(filter);
            var includeItem = Controllers is not null && Controllers.Any(p => p.Include(filter));
            return includeSelf || includeItem;
        }
    }
}
