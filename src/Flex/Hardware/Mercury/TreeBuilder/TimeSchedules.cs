/*
 * A hardware tree collection labelled as time schedules that stays in a filtered tree when the
 * base check passes or any child item passes the filter.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class TimeSchedules : HardwareTreeCollection<HardwareTreeItem>
    {
        public TimeSchedules()
        {
            Description = "Time Schedules";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "TimeSchedules";
        }

        public override bool Include(IEnumerable<string>? filter)
        {
            var includeSelf = base.Include(filter);
            // A null Items list counts as no matching children, so only the base check decides.
            var includeItems = Items != null ? Items.Any(p => p.Include(filter)) : false;
            return includeSelf || includeItems;
        }
    }
}
