/*
 * Holds one floor group row for a controller, identified by its Site, SSP and SSPFloorGroup
 * numbers together. Equals and GetHashCode read only those three values. Instances with the same
 * triple therefore match in dictionaries and sets, whatever their Description, FloorGrpID,
 * RightsMask or UniqueKey hold.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public class FloorGroup
    {
        public FloorGroup()
        {
            // Every numeric field starts at zero, including the nullable FloorGrpID and
            // RightsMask, so a new instance holds 0 there rather than null.
            this.Site = 0;
            this.SSP = 0;
            this.SSPFloorGroup = 0;
            this.FloorGrpID = 0;
            this.RightsMask = 0;
        }


        public virtual int Site { get; set; }



        public virtual int SSP { get; set; }



        public virtual int SSPFloorGroup { get; set; }



        public virtual string Description { get; set; }



        public virtual int? FloorGrpID { get; set; }



        public virtual int? RightsMask { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual Controller ControllerRecord { get; set; }




        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            FloorGroup p = obj as FloorGroup;
            if (p == null)
                return false;
            else
            if (!Object.Equals(this.Site, p.Site)) return false;
            if (!Object.Equals(this.SSP, p.SSP)) return false;
            if (!Object.Equals(this.SSPFloorGroup, p.SSPFloorGroup)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Each step multiplies by 7 and adds one key's hash, which for an int is the value
            // itself: Site 1, SSP 2, SSPFloorGroup 3 gives ((13*7+1)*7+2)*7+3 = 4525.
            int hash = 13;
            hash = (hash * 7) + this.Site.GetHashCode();
            hash = (hash * 7) + this.SSP.GetHashCode();
            hash = (hash * 7) + this.SSPFloorGroup.GetHashCode();
            return hash;
        }
    }
}
