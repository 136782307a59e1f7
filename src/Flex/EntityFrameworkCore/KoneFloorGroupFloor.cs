using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneFloorGroupFloor record.
    /// </summary>
    public class KoneFloorGroupFloor
    {
        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneFloorGroupFloors
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column FloorId in table cpodbo.Flex_KoneFloorGroupFloors
        /// </summary>
        public virtual int FloorId { get; set; }

        /// <summary>
        /// Database column FrontTZ in table cpodbo.Flex_KoneFloorGroupFloors
        /// </summary>
        public virtual int FrontTZ { get; set; }

        /// <summary>
        /// Database column RearTZ in table cpodbo.Flex_KoneFloorGroupFloors
        /// </summary>
        public virtual int RearTZ { get; set; }

        /// <summary>
        /// Id and FloorId identify the row. FrontTZ and RearTZ can differ between equal instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneFloorGroupFloor p = obj as KoneFloorGroupFloor;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.Id.Equals(p.Id) == false)
            {
                return false;
            }
            if (this.FloorId.Equals(p.FloorId) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, Id=1 and FloorId=4 give 13*7+1=92, then 92*7+4=648.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.Id.GetHashCode();
            hash = hash * 7 + this.FloorId.GetHashCode();
            return hash;
        }
    }
}
