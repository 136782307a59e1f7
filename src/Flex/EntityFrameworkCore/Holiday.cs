/*
 * Holds one holiday with an optional start date, duration, enabled flag and recurrence value, and
 * lists the set memberships that include it.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public class Holiday
    {
        public Holiday()
        {
            // Starts empty so membership rows can be added to a new holiday without a null check.
            this.HolidaySet = new List<HolidaySetHoliday>();
        }


        public virtual int HolidayID { get; set; }



        public virtual DateTime? StartDate { get; set; }



        public virtual string Description { get; set; }



        public virtual short? Duration { get; set; }



        public virtual short? Enabled { get; set; }



        public virtual int? RecurringHoliday { get; set; }



        public virtual int? DNAUSN { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual IList<HolidaySetHoliday> HolidaySet { get; set; }
    }
}
