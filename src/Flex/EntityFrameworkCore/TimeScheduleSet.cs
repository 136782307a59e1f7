/*
 * Holds one schedule set row with a description and a Guid key, plus its TimeSchedule rows and
 * lists of AxisController and Controller records.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class TimeScheduleSet
    {
        public TimeScheduleSet()
        {
            // TimeScheduleSet1 starts at 0 and the lists start empty; the class keeps default
            // reference equality.
            this.TimeScheduleSet1 = 0;

            TimeSchedules = new List<TimeSchedule>();
            AxisControllers = new List<AxisController>();
            MercuryControllers = new List<Controller>();
        }

        public virtual int TimeScheduleSet1 { get; set; }
        public virtual string SetDescription { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual IList<TimeSchedule> TimeSchedules { get; set; }
        public virtual IList<AxisController> AxisControllers { get; set; }
        public virtual IList<Controller> MercuryControllers { get; set; }
    }
}
