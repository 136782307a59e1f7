using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Puts one floor into a floor group, optionally restricted by a time schedule.
    /// </summary>
    public class FloorGroupFloor
    {
        /// <summary>
        /// Every numeric field starts at 0, so an unset link points at group 0 and floor 0.
        /// </summary>
        public FloorGroupFloor()
        {
            this.FloorGrpID = 0;
            this.Floor = 0;
            this.TimeSchedule = 0;
            this.FloorIndex = 0;
        }


        public virtual int FloorGrpID { get; set; }



        public virtual int Floor { get; set; }



        public virtual int? TimeSchedule { get; set; }



        public virtual int FloorIndex { get; set; }



        public virtual Guid UniqueKey { get; set; }




        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Identity is the pair FloorGrpID and Floor; TimeSchedule, FloorIndex and UniqueKey
            // are left out, so one floor counts once per group.
            FloorGroupFloor p = obj as FloorGroupFloor;
            if (p == null)
                return false;
            else
            if (!Object.Equals(this.FloorGrpID, p.FloorGrpID)) return false;
            if (!Object.Equals(this.Floor, p.Floor)) return false;

            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Example: FloorGrpID 4, Floor 5 gives (13*7+4)*7+5 = 670.
            int hash = 13;
            hash = (hash * 7) + this.FloorGrpID.GetHashCode();
            hash = (hash * 7) + this.Floor.GetHashCode();

            return hash;
        }
    }
}
