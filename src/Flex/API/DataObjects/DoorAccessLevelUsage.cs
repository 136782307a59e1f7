/*
 * Describes one use of an access level: source system, description, required activation and
 * deactivation dates, escort code and subgroup type.
 */
using System;

namespace Flex.API.DataObjects
{
    public class DoorAccessLevelUsage
    {
        public int SourceSystem { get; set; }
        public string Description { get; set; }
        public DateTime Activation { get; set; }
        public DateTime Deactivation { get; set; }
        public int EscortCode { get; set; }
        public int SubGroupType { get; set; }
    }
}
