using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRDayExceptionGroup.
    /// </summary>
    public class DSRDSRDayExceptionGroup
    {
        /// <summary>
        /// Per-controller record of a day exception group, identified by ID plus DSRID.
        /// </summary>
        public DSRDSRDayExceptionGroup()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRDayExceptionGroup.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Equal when both ID and DSRID match. A null argument or another type returns false,
        /// because the as-cast yields null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRDayExceptionGroup;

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
        /// Example: ID 2 and DSRID 3 give (91+2)*7+3 = 654. Keys are plain ints, so the int hash is
        /// the value itself and wraps on overflow.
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
