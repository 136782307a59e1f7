using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayExceptionGroupDayException.
    /// </summary>
    public class DSRDayExceptionGroupDayException
    {
        /// <summary>
        /// A link row joining a group to a day exception. Equality uses the pair of IDs, so the
        /// same exception can appear once per group in a set.
        /// </summary>
        public DSRDayExceptionGroupDayException()
        {
        }

        /// <summary>
        /// Maps to column DayExceptionGroupID of table dbo.DSRDayExceptionGroupDayException.
        /// </summary>
        public virtual int DayExceptionGroupID { get; set; } 
                
        /// <summary>
        /// Maps to column DayExceptionID of table dbo.DSRDayExceptionGroupDayException.
        /// </summary>
        public virtual int DayExceptionID { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayExceptionGroupDayException.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayExceptionGroupDayException.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayExceptionGroupDayException.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Only DayExceptionGroupID and DayExceptionID are compared. The timestamps and UniqueKey
        /// may differ between equal rows.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDayExceptionGroupDayException;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.DayExceptionGroupID, compareTo.DayExceptionGroupID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.DayExceptionID, compareTo.DayExceptionID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash matches Equals. Example: group 3 and exception 7 give (91+3)*7+7 = 665. The
        /// pair (7,3) gives 689, so key order matters.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + DayExceptionGroupID.GetHashCode();
            retValue = (retValue * 7) + DayExceptionID.GetHashCode();
            return retValue;
        }
    }
}
