/*
 * Holds one numbered interval of a schedule: optional begin and end values, a flag per weekday, a
 * Holiday value and a link back to its TimeSchedule. Identity is the triple TimeScheduleSet,
 * TimeSchedule and Interval; since Interval is a byte, one schedule can have at most 256 distinct
 * intervals.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class TimeScheduleInterval
    {
        public TimeScheduleInterval()
        {
            TimeScheduleSet = 0;
            TimeSchedule = 0;
            Interval = 0;
            // All seven day flags start false, so a new interval has no weekday set.
            Monday = false;
            Tuesday = false;
            Wednesday = false;
            Thursday = false;
            Friday = false;
            Saturday = false;
            Sunday = false;
            Holiday = 0;
        }

        public virtual int TimeScheduleSet { get; set; }
        public virtual int TimeSchedule { get; set; }
        public virtual byte Interval { get; set; }
        /// <summary>
        /// BeginMPM and EndMPM may be null; nothing here checks their order or range.
        /// </summary>
        public virtual int? BeginMPM { get; set; }
        public virtual int? EndMPM { get; set; }
        public virtual bool Monday { get; set; }
        public virtual bool Tuesday { get; set; }
        public virtual bool Wednesday { get; set; }
        public virtual bool Thursday { get; set; }
        public virtual bool Friday { get; set; }
        public virtual bool Saturday { get; set; }
        public virtual bool Sunday { get; set; }
        public virtual int Holiday { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual TimeSchedule TimeScheduleRecord { get; set; }

        public override bool Equals(object obj)
        {
            var c = obj as TimeScheduleInterval;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.TimeScheduleSet, c.TimeScheduleSet)) { return false; }
            if (!object.Equals(this.TimeSchedule, c.TimeSchedule)) { return false; }
            if (!object.Equals(this.Interval, c.Interval)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is ((91 + TimeScheduleSet) * 7 + TimeSchedule) * 7 + Interval; set 1,
            // schedule 2, interval 0 give (644 + 2) * 7 + 0 = 4522.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.TimeScheduleSet.GetHashCode()) * 7;
            iRslt = (iRslt + this.TimeSchedule.GetHashCode()) * 7;
            iRslt = iRslt + this.Interval.GetHashCode();

            return iRslt;
        }
    }
}
