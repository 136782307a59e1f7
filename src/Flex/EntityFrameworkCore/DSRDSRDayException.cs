using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRDayException.
    /// </summary>
    public class DSRDSRDayException
    {
        /// <summary>
        /// A day exception as held for one controller. The composite key ID plus DSRID lets one
        /// exception be tracked per controller.
        /// </summary>
        public DSRDSRDayException()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRDayException.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Status and the timestamps are excluded, so a status change does not alter identity.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRDayException;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.ID, compareTo.ID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.DSRID, compareTo.DSRID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash mirrors Equals over ID and DSRID. Example: ID 3 and DSRID 4 give (91+3)*7+4 =
        /// 662. Do not mutate the keys while the row is in a set.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + ID.GetHashCode();
            retValue = (retValue * 7) + DSRID.GetHashCode();
            return retValue;
        }
    }
}
