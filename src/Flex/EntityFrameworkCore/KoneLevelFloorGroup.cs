/*
 * Property bag that ties a level key and a door to a floor group and a DOPId. The door is given by
 * an optional numeric id or an optional Guid, plus DoorSrc.
 */
using System;

#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class KoneLevelFloorGroup
    {
        public virtual int UniqueId { get; set; }
        public virtual int LevelKey { get; set; }
        public virtual int DoorSrc { get; set; }
        public virtual int? DoorId { get; set; }
        public virtual Guid? DoorKey { get; set; }
        public virtual int FloorGroupId { get; set; }
        public virtual int DOPId { get; set; }
    }
}
