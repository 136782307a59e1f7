using System;
using System.Collections.Generic;
using System.Linq;
using Flex.Hardware.DataObjects;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Extensions
{
    public static class AccessLevelGroupDoorExtension
    {
        /// <summary>
        /// The keys of the group's items, by kind; a group whose items are not loaded has none.
        /// </summary>
        public static AssignedItemLists ToAssignedItemLists(this AccessLevelGroup accessLevelGroup)
        {
            var items = accessLevelGroup.Items?.OfType<AccessLevelGroupItem>().ToArray() ?? Array.Empty<AccessLevelGroupItem>();
            return new AssignedItemLists(items.Where(p => p.Type?.EndsWith(":Door") == true).Select(p => p.UniqueKey).ToArray());
        }

        public record AssignedItemLists(IEnumerable<Guid> Doors);
    }
}
