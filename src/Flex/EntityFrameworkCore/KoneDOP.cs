using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneDOP record.
    /// </summary>
    public class KoneDOP
    {
        /// <summary>
        /// Shared starts at 0. DoorKey stays null and Description stays null until set.
        /// </summary>
        public KoneDOP()
        {
            this.Shared = 0;
        }

        /// <summary>
        /// Database column GroupId in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int GroupId { get; set; }

        /// <summary>
        /// Database column FloorId in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int FloorId { get; set; }

        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column DoorSrc in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int DoorSrc { get; set; }

        /// <summary>
        /// Database column DoorId in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int DoorId { get; set; }

        /// <summary>
        /// Database column DoorKey in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual Guid? DoorKey { get; set; }

        /// <summary>
        /// Database column OpenTime in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int OpenTime { get; set; }

        /// <summary>
        /// Database column HostMacro in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int HostMacro { get; set; }

        /// <summary>
        /// Database column Shared in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual int Shared { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneDOPs
        /// </summary>
        public virtual Guid UniqueKey { get; set; }


        /// <summary>
        /// A DOP is identified by GroupId, FloorId and Id together. The same Id on another floor or
        /// group is a different record. Door and timing columns do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            KoneDOP p = obj as KoneDOP;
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
            if (this.Id.Equals(p.Id) == false)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// For example, GroupId=1, FloorId=2 and Id=3 give 13*7+1=92, then 92*7+2=646, then
        /// 646*7+3=4525.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.GroupId.GetHashCode();
            hash = hash * 7 + this.FloorId.GetHashCode();
            hash = hash * 7 + this.Id.GetHashCode();
            return hash;
        }
    }
}
