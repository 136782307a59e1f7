using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRTimeScheduleDayPeriod.
    /// </summary>
    public class DSRTimeScheduleDayPeriod
    {
        /// <summary>
        /// Links a schedule to a day period. Only ScheduleID and DayPeriodID count for equality;
        /// the user names and timestamps are not compared.
        /// </summary>
        public DSRTimeScheduleDayPeriod()
        {
        }

        /// <summary>
        /// Maps to column ScheduleID of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual int ScheduleID { get; set; } 
                
        /// <summary>
        /// Maps to column DayPeriodID of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual int DayPeriodID { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRTimeScheduleDayPeriod.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// A set of these rows holds each schedule and day period pair once, regardless of who
        /// created or last changed it.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRTimeScheduleDayPeriod;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.ScheduleID, compareTo.ScheduleID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.DayPeriodID, compareTo.DayPeriodID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Example: ScheduleID 2 and DayPeriodID 5 give (91+2)*7+5 = 656. The pair (5,2) gives 681,
        /// so the two fields are not interchangeable in the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + ScheduleID.GetHashCode();
            retValue = (retValue * 7) + DayPeriodID.GetHashCode();
            return retValue;
        }
    }
}
