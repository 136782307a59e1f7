using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRTimeScheduleExceptionGroup.
    /// </summary>
    public class DSRTimeScheduleExceptionGroup
    {
        /// <summary>
        /// Links a schedule to a day exception group. Identity is the pair of ScheduleID and
        /// DayExceptionGroupID; CreateUser, LastChangeUser and the timestamps are left out.
        /// </summary>
        public DSRTimeScheduleExceptionGroup()
        {
        }

        /// <summary>
        /// Maps to column ScheduleID of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual int ScheduleID { get; set; } 
                
        /// <summary>
        /// Maps to column DayExceptionGroupID of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual int DayExceptionGroupID { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRTimeScheduleExceptionGroup.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// The as-cast returns null for an unrelated type or a null argument, so Equals returns
        /// false rather than throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRTimeScheduleExceptionGroup;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.ScheduleID, compareTo.ScheduleID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.DayExceptionGroupID, compareTo.DayExceptionGroupID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Example: ScheduleID 1 and DayExceptionGroupID 4 give (91+1)*7+4 = 648. Keep the keys
        /// fixed while the row is stored in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + ScheduleID.GetHashCode();
            retValue = (retValue * 7) + DayExceptionGroupID.GetHashCode();
            return retValue;
        }
    }
}
