using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayPeriodTime.
    /// </summary>
    public class DSRDayPeriodTime
    {
        /// <summary>
        /// Like DSRDayExceptionTimePeriod, except every time part is a nullable int, so a window
        /// may lack a start or end component. Readers must handle null separately from 0.
        /// </summary>
        public DSRDayPeriodTime()
        {
        }

        /// <summary>
        /// Maps to column DayPeriodID of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int DayPeriodID { get; set; } 
                
        /// <summary>
        /// Maps to column Ndx of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int Ndx { get; set; } 
                
        /// <summary>
        /// Maps to column StartHour of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? StartHour { get; set; } 
                
        /// <summary>
        /// Maps to column StartMinute of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? StartMinute { get; set; } 
                
        /// <summary>
        /// Maps to column StartSecond of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? StartSecond { get; set; } 
                
        /// <summary>
        /// Maps to column StartMillisecond of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? StartMillisecond { get; set; } 
                
        /// <summary>
        /// Maps to column EndHour of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? EndHour { get; set; } 
                
        /// <summary>
        /// Maps to column EndMinute of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? EndMinute { get; set; } 
                
        /// <summary>
        /// Maps to column EndSecond of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? EndSecond { get; set; } 
                
        /// <summary>
        /// Maps to column EndMillisecond of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual int? EndMillisecond { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayPeriodTime.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Identity is DayPeriodID plus Ndx. The nullable time fields are ignored, so a window with
        /// all times null still equals a fully filled one with the same keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDayPeriodTime;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.DayPeriodID, compareTo.DayPeriodID))
            {
               return false; 
            }
            
            // Ndx must be unique within one DayPeriodID for distinct windows to coexist in a
            // HashSet or dictionary.
            if (!Object.Equals(this.Ndx, compareTo.Ndx))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Both keys are non-nullable ints, so GetHashCode never meets a null. Example: DayPeriodID
        /// 2 and Ndx 1 give (91+2)*7+1 = 652.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + DayPeriodID.GetHashCode();
            retValue = (retValue * 7) + Ndx.GetHashCode();
            return retValue;
        }
    }
}
