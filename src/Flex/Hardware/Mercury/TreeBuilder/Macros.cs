/*
 * Group node for a controller's macros, whose Items are assigned directly by the controller.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class Macros : Flex.Hardware.DataObjects.HardwareTreeCollection<Flex.Hardware.DataObjects.HardwareTreeItem>
    {
        public Macros()
        {
            Description = "Macros";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Macros";
        }

        public override bool Include(IEnumerable<string> filter)
        {
            // The group is kept when its own text matches or any macro matches. Null Items counts
            // as no match, and Any stops at the first matching macro.
            bool item = base.Include(filter);
            bool childItems = Items is not null && Items.Any(p => p.Include(filter));

            return item || childItems;
        }

    }
}
