/*
 * Defines two subcontroller nodes. BaseSubController is the controller-level node and starts with
 * an empty item array. SubController builds on SubcontrollerBaseIo and matches when it or any of
 * its items matches.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class BaseSubController : HardwareTreeCollection<HardwareTreeItem>
    {
        public BaseSubController()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "SubController";
            Items = new HardwareTreeItem[] { };
        }
    }

    public class SubController : SubcontrollerBaseIo
    {
        public SubController()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "SubController";
        }

        public override bool Include(IEnumerable<string> filter)
        {
            // Null Items counts as no child match, and Any stops at the first child that matches.
            bool item = base.Include(filter);
            bool childItems = Items is not null && Items.Any(p => p.Include(filter));

            return item || childItems;
        }
    }

}
