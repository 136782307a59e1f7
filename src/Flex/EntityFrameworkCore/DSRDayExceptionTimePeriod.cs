using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayExceptionTimePeriod.
    /// </summary>
    public class DSRDayExceptionTimePeriod
    {
        /// <summary>
        /// One time window inside a day exception. Ndx orders or distinguishes the windows, and the
        /// start and end times are split into hour, minute, second and millisecond columns, none of
        /// them nullable here.
        /// </summary>
        public DSRDayExceptionTimePeriod()
        {
        }

        /// <summary>
        /// Maps to column DayExceptionID of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int DayExceptionID { get; set; } 
                
        /// <summary>
        /// Maps to column Ndx of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int Ndx { get; set; } 
                
        /// <summary>
        /// Maps to column StartHour of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int StartHour { get; set; } 
                
        /// <summary>
        /// Maps to column StartMinute of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int StartMinute { get; set; } 
                
        /// <summary>
        /// Maps to column StartSecond of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int StartSecond { get; set; } 
                
        /// <summary>
        /// Maps to column StartMillisecond of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int StartMillisecond { get; set; } 
                
        /// <summary>
        /// Maps to column EndHour of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int EndHour { get; set; } 
                
        /// <summary>
        /// Maps to column EndMinute of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int EndMinute { get; set; } 
                
        /// <summary>
        /// Maps to column EndSecond of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int EndSecond { get; set; } 
                
        /// <summary>
        /// Maps to column EndMillisecond of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual int EndMillisecond { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayExceptionTimePeriod.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// A window is identified by its DayExceptionID plus Ndx. The time fields are not compared,
        /// so editing a window's times does not change its identity.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDayExceptionTimePeriod;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.DayExceptionID, compareTo.DayExceptionID))
            {
               return false; 
            }
            
            // Two windows with the same Ndx under the same exception are equal, so Ndx must be
            // distinct within one exception for both to survive in a set.
            if (!Object.Equals(this.Ndx, compareTo.Ndx))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash uses only the identity keys. Example: DayExceptionID 10 and Ndx 0 give
        /// (91+10)*7+0 = 707. Mutating either key after insertion into a hashed collection loses
        /// the entry.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + DayExceptionID.GetHashCode();
            retValue = (retValue * 7) + Ndx.GetHashCode();
            return retValue;
        }
    }
}
