/*
 * Private records for the service: one packs kiosk coordinates into a single integer, and another
 * holds deletion candidates with a display address.
 */
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges.Enumerators;

namespace Flex.Hardware.ThyssenKrupp.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private record KioskId(int GroupNo, int FloorNo, int KioskNo, int Location)
    {
        /// <summary>
        /// Each part takes one byte, so group 1, floor 2, kiosk 3 and location 4 give 0x01020304.
        /// </summary>
        public static implicit operator int(KioskId value) => value.GroupNo << 24 | value.FloorNo << 16 | value.KioskNo << 8 | value.Location;

        /// <summary>
        /// Lets a MapItem be passed wherever a KioskId is expected.
        /// </summary>
        public static implicit operator KioskId(MapItem value) => new(value.GroupNo, value.FloorNo, value.KioskNo, value.Location);
    }

    private record ItemsToDelete(int GroupNo, int FloorNo, int KioskNo, Guid UniqueKey, int KioskId, string Description, int? Site, int? Controller, int? Door, Guid? DoorKey, decimal? PackedAddress, bool IsDed, SecurityLevel SecurityLevel)
    {
        public bool CanAssign { get; set; } = true;

        /// <summary>
        /// Items with IsDed set leave out the site, controller and door suffix.
        /// </summary>
        public string Address => IsDed ? $"{GroupNo}.{FloorNo}.{KioskNo}" : $"{GroupNo}.{FloorNo}.{KioskNo} ({Site}.{Controller}.D{Door})";
    }
}
