/*
 * Packs a default time schedule and a security level into one integer, and unpacks them again,
 * through implicit conversions.
 */
using Flex.Privileges.Enumerators;
using System;

namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// The Flags to store Access Level Group settings
    /// </summary>
    public record AccessLevelGroupRightsMask(int DefaultTimeSchedule, SecurityLevel Security)
    {
        public static implicit operator int(AccessLevelGroupRightsMask value) => ((int)value.Security << 20) | value.DefaultTimeSchedule;
        /// <summary>
        /// The low ten bits give the schedule and twelve bits from bit 20 give the level, so
        /// 3145733 unpacks to schedule 5 and level 3.
        /// </summary>
        public static implicit operator AccessLevelGroupRightsMask(Int32 value) => new(value & 0b00000000000000000000001111111111, (SecurityLevel)(value / 1048576 & 0b00000000000000000000111111111111));
    }
}
