/*
 * Names a set of holidays, numbered by HolidaySet1, whose members are HolidaySetHoliday link rows;
 * the number starts at 0 and the list starts empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public class HolidaySet
    {
        public HolidaySet()
        {
            this.HolidaySet1 = 0;
            this.Holidays = new List<HolidaySetHoliday>();
        }


        public virtual int HolidaySet1 { get; set; }



        public virtual string SetDescription { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual IList<HolidaySetHoliday> Holidays { get; set; }
    }
}
