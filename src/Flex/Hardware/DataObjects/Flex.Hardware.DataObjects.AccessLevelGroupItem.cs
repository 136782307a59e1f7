using System;
using System.Collections.Generic;
using Flex.Privileges.Enumerators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// One item (door, elevator, kiosk, ...) of an access level group as a vendor's items service
    /// gives it, with its time schedule or its parent.
    /// </summary>
    public class AccessLevelGroupItem
    {
        public virtual string Type { get; set; }
        public Guid UniqueKey { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public Guid? ParentKey { get; set; }
        public Guid? TimeScheduleKey { get; set; }
        public string TimeScheduleDescription { get; set; }
        public bool? CanAssign { get; set; }
        public SecurityLevel SecurityLevel { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [JsonExtensionData] public Dictionary<string, JToken> AdditionalData { get; set; } = new Dictionary<string, JToken>();

        /// <summary>
        /// Values a service keeps with the item for itself (the KONE service carries Mercury's on).
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public Dictionary<string, JToken> KeyValues { get; set; }
    }
}
