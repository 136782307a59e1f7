/*
 * Links a level key and a door reference to a floor group and a kiosk; KioskId starts at 0, and
 * the class keeps default reference equality.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TKELevelFloorGroup
    {
        public TKELevelFloorGroup()
        {
            KioskId = 0;
        }

        public virtual int UniqueId { get; set; }
        public virtual int LevelKey { get; set; }
        public virtual int DoorSrc { get; set; }
        public virtual int? DoorId { get; set; }
        public virtual Guid? DoorKey { get; set; }
        public virtual int FloorGroupId { get; set; }
        public virtual int KioskId { get; set; }
    }
}
