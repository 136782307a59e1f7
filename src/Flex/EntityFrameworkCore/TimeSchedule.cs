/*
 * Holds one schedule within a schedule set, with a mode, state values, optional start and stop
 * dates, a list of TimeScheduleInterval rows and a link back to its TimeScheduleSet. Identity is
 * the pair TimeSchedule1 and TimeScheduleSet, the same values that lead the interval key.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class TimeSchedule
    {
        public TimeSchedule()
        {
            // Both key parts start at 0, so two newly built schedules compare equal until their
            // keys are set.
            TimeSchedule1 = 0;
            TimeScheduleSet = 0;
            CurrState = 0;
            RightsMask = 0;
            HostMacro = 0;

            Intervals = new List<TimeScheduleInterval>();
        }

        public virtual int TimeSchedule1 { get; set; }
        public virtual int TimeScheduleSet { get; set; }
        public virtual string Description { get; set; }
        public virtual int? Mode { get; set; }
        public virtual int? CurrState { get; set; }
        public virtual int? RightsMask { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual int? ThreatManager { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual string ExpTest { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? StopDate { get; set; }

        public virtual IList<TimeScheduleInterval> Intervals { get; set; }
        /// <summary>
        /// TimeScheduleSetRecord and the int TimeScheduleSet are separate members; setting one does
        /// not update the other here.
        /// </summary>
        public virtual TimeScheduleSet TimeScheduleSetRecord { get; set; }

        public override bool Equals(object obj)
        {
            var c = obj as TimeSchedule;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.TimeSchedule1, c.TimeSchedule1)) { return false; }
            if (!object.Equals(this.TimeScheduleSet, c.TimeScheduleSet)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is (91 + TimeSchedule1) * 7 + TimeScheduleSet; schedule 3 in set 1 gives 94
            // * 7 + 1 = 659.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.TimeSchedule1.GetHashCode()) * 7;
            iRslt = iRslt + this.TimeScheduleSet.GetHashCode();

            return iRslt;
        }
    }
}
