using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Join row linking one holiday to one holiday set.
    /// </summary>
    public class HolidaySetHoliday
    {
        public HolidaySetHoliday()
        {
        }


        public virtual int HolidaySet { get; set; }



        public virtual int HolidayID { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual Holiday HolidayRecord { get; set; }



        public virtual HolidaySet HolidaySetRecord { get; set; }




        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Identity is the pair HolidaySet and HolidayID, so the same holiday counts only once
            // in a given set.
            HolidaySetHoliday p = obj as HolidaySetHoliday;
            if (p == null)
                return false;
            else
            if (!Object.Equals(this.HolidaySet, p.HolidaySet)) return false;
            if (!Object.Equals(this.HolidayID, p.HolidayID)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Example: HolidaySet 2, HolidayID 3 gives (13*7+2)*7+3 = 654.
            int hash = 13;
            hash = (hash * 7) + this.HolidaySet.GetHashCode();
            hash = (hash * 7) + this.HolidayID.GetHashCode();
            return hash;
        }
    }
}
