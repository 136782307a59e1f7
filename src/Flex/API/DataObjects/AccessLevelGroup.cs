using System;
using System.Collections.Generic;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using Flex.Privileges.Enumerators;

namespace Flex.API.DataObjects
{
    /// <summary>
    /// Returned shape for an access level group, filled from either AccessLevelGroups or Group
    /// records by AccessLevelGroupMap.
    /// </summary>
    public class AccessLevelGroup
    {
        public Guid UniqueKey { get; set; }

        public int GroupId { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public AccessLevelType GroupType { get; set; }

        /// <summary>
        /// Current Rights Mask of the group. (i.e. What is current allowed at this time of day and day of week.)
        /// </summary>
        public int RightsMask { get; set; }

        /// <summary>
        /// Security level of the group.
        /// </summary>
        public SecurityLevel SecurityLevel { get; set; }

        /// <summary>
        /// Nullable because the map from Group ignores it and leaves it null, while the map from
        /// AccessLevelGroups always sets it.
        /// </summary>
        public bool? CanAssign { get; set; }

        /// <summary>
        /// Level of Escort as applied to this group.
        /// </summary>
        public Escort? Escort { get; set; }

        /// <summary>
        /// Only the map from Group fills Activation and Deactivation; records mapped from
        /// AccessLevelGroups leave both null.
        /// </summary>
        public DateTime? Activation { get; set; }

        public DateTime? Deactivation { get; set; }

        /// <summary>
        /// The time schedule (set 0) that the rights mask names; the hardware part's store fills it.
        /// </summary>
        public Guid DefaultTimeSchedule { get; set; }

        /// <summary>
        /// The group's hardware items, as the vendors' item services of the hardware part give them.
        /// </summary>
        public IEnumerable<object> Items { get; set; }

    }
}
