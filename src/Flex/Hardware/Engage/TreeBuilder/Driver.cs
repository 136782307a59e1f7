/*
 * Root node of the Engage hardware tree, holding the controllers. SetFiltering hands its settings
 * down to every controller, which has to happen before Include or Items, since Controller.Include
 * reads the stored Filtering.
 */
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Flex.Hardware.Engage.TreeBuilder
{
    public class Driver : HardwareTreeCollection<HardwareTreeItem>
    {
        public Driver()
        {
            this.Description = "Engage Hardware";
            this.SourceSystem = Globals.SourceSystem;
            this.HardwareType = "Driver";
        }

        [JsonIgnore]
        public IEnumerable<Controller> Controllers { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // When the driver passes, the controllers are its children; otherwise the
                // controllers are skipped and their own child items are returned in their place.
                if (this.Include())
                {
                    return this.Controllers;
                }

                return this.Controllers.SelectMany(p => p.Items);
            }
            set
            {
            }
        }

        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, Flex.Hardware.Services.Abstractions.IFiltering filtering)
        {
            this.Filter = filter;
            this.Flatten = flatten;
            this.Query = query;
            this.Filtering = filtering;

            if (this.Controllers != null)
            {
                foreach (Controller controller in this.Controllers)
                {
                    controller.SetFiltering(filter, flatten, query, filtering);
                }
            }
        }

        public override bool Include(IEnumerable<string> filter)
        {
            bool related = base.Include(filter);
            // The driver counts as included when it matches itself or any controller does, so a
            // matching controller keeps the root in the tree.
            bool children = (this.Controllers != null && this.Controllers.Any(p => p.Include(filter)));

            return related || children;
        }
    }
}
