using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRAccessPointMode.
    /// </summary>
    public class DSRDSRAccessPointMode
    {
        /// <summary>
        /// Rows are keyed by ID together with DSRID, so the same ID may appear under different
        /// controllers.
        /// </summary>
        public DSRDSRAccessPointMode()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRAccessPointMode.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Equality needs both ID and DSRID to match. Status and the timestamps are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRAccessPointMode;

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
        /// The hash combines ID then DSRID. Example: ID 1 and DSRID 1 give (91+1)*7+1 = 645.
        /// Changing either key while the row is in a hashed collection breaks lookup.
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
