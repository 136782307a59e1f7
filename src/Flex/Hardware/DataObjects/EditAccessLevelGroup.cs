/*
 * Data shapes for editing and creating access level groups and for the items that can be placed in
 * them, bound from JSON with Newtonsoft.Json. CreateAccessLevelGroup adds a key and an item list
 * to the edit fields. Each entry in that list can be built from a bare GUID string through an
 * implicit conversion. Each entry's SupportedTimeScheduleKeys pairs a door key with a schedule
 * key. AccessLevelGroupAvailableItem describes an item together with its parent, its schedule set
 * and whether it can be assigned.
 */
using Flex.API.DataObjects.Enumerations;
using Flex.Privileges.Enumerators;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// Every member is nullable or a reference, so a request can leave any field unset, and an
    /// unset value stays distinct from false or a default value.
    /// </summary>
    public class EditAccessLevelGroup
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool? DisableActivationPeriod { get; set; }
        public DateTime? Activation { get; set; }
        public DateTime? Deactivation { get; set; }
        public Guid? DefaultTimeSchedule { get; set; }
        public Escort? Escort { get; set; }
        public SecurityLevel? SecurityLevel { get; set; }
        
        /// <summary>
        /// Tagged to be skipped by System.Text.Json while also marked as Newtonsoft extension data;
        /// it starts as an empty dictionary rather than null.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [JsonExtensionData] public Dictionary<string, JToken> AdditionalData { get; set; } = new Dictionary<string, JToken>();
    }

    /// <summary>
    /// Inherits every edit field and adds what a new group needs.
    /// </summary>
    public class CreateAccessLevelGroup : EditAccessLevelGroup
    {
        public Guid? UniqueKey { get; set; }
        /// <summary>
        /// Defaults to an empty array, so a create request that sends no items enumerates as empty
        /// rather than null.
        /// </summary>
        public IEnumerable<AccessLevelGroupAddItem> Items { get; set; } = Array.Empty<AccessLevelGroupAddItem>();
    }

    public class AccessLevelGroupAddItem
    {
        public Guid UniqueKey { get; set; }
        public Guid? TimeScheduleKey { get; set; }

        /// <summary>
        /// What the request says of the item (the door vendors name it in their failures).
        /// </summary>
        public string Description { get; set; }
        public string Address { get; set; }

        /// <summary>
        /// The time schedules that the request already holds for each door; empty when it holds none.
        /// </summary>
        public IEnumerable<AccessLevelGroupItemTimeSchedule> SupportedTimeScheduleKeys { get; set; } = Array.Empty<AccessLevelGroupItemTimeSchedule>();

        /// <summary>
        /// Lets a plain string stand where an item is expected. A parsable GUID string gives an
        /// item with only UniqueKey set and every other member at its default. Null, empty or
        /// malformed text gives null instead of an exception; for example, "not-a-key" yields null.
        /// </summary>
        public static implicit operator AccessLevelGroupAddItem(string value)
        {
            if (!Guid.TryParse(value, out var result))
                return null;

            return new AccessLevelGroupAddItem { UniqueKey = result };
        }
        
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [JsonExtensionData] public Dictionary<string, JToken> AdditionalData { get; set; } = new Dictionary<string, JToken>();
    }

    /// <summary>
    /// Type is virtual so a derived class can supply its own value; the three Parent members
    /// describe the entry this item sits under.
    /// </summary>
    public class AccessLevelGroupAvailableItem
    {
        public virtual string Type { get; set; }
        public Guid UniqueKey { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public Guid? ParentKey { get; set; }
        public string ParentAddress { get; set; }
        public string ParentDescription { get; set; }
        public Guid? TimeScheduleSetKey { get; set; }
        public bool? CanAssign { get; set; }
        public SecurityLevel SecurityLevel { get; set; }
        public int AuxFunction { get; set; }
        
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [JsonExtensionData] public Dictionary<string, JToken> AdditionalData { get; set; } = new Dictionary<string, JToken>();
    }

    /// <summary>
    /// A time schedule that a door of an access level group request holds.
    /// </summary>
    public class AccessLevelGroupItemTimeSchedule
    {
        public Guid? DoorKey { get; set; }
        public Guid? TimeScheduleKey { get; set; }
    }
}
