using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneDopFloor record.
    /// </summary>
    public class KoneDopFloor
    {
    /// <summary>
    /// Database column GroupId in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int GroupId { get; set; }

    /// <summary>
    /// Database column FloorId in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int FloorId { get; set; }

    /// <summary>
    /// Database column DopId in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int DopId { get; set; }

    /// <summary>
    /// Database column DestFloorId in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int DestFloorId { get; set; }

    /// <summary>
    /// Database column State in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int State { get; set; }

    /// <summary>
    /// Database column FrontTz in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int FrontTz { get; set; }

    /// <summary>
    /// Database column RearTz in table cpodbo.Flex_KoneDopFloors
    /// </summary>
    public virtual int RearTz { get; set; }


        /// <summary>
        /// State is part of the identity alongside the four ids, but FrontTz and RearTz are not.
        /// Changing State on a record held in a hash set changes its hash and loses it there.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneDopFloor p = obj as KoneDopFloor;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.GroupId.Equals(p.GroupId) == false)
            {
                return false;
            }
            if (this.FloorId.Equals(p.FloorId) == false)
            {
                return false;
            }
            if (this.DopId.Equals(p.DopId) == false)
            {
                return false;
            }
            if (this.DestFloorId.Equals(p.DestFloorId) == false)
            {
                return false;
            }
            if (this.State.Equals(p.State) == false)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The hash covers all five identity columns in the same order as Equals. The example
        /// 1,1,1,1,0 gives 91+1=92, 645, 4516, 31613, then 221291.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.GroupId.GetHashCode();
            hash = hash * 7 + this.FloorId.GetHashCode();
            hash = hash * 7 + this.DopId.GetHashCode();
            hash = hash * 7 + this.DestFloorId.GetHashCode();
            hash = hash * 7 + this.State.GetHashCode();
            return hash;
        }
    }
}
