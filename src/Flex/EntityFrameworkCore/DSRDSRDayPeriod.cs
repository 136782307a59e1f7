using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRDayPeriod.
    /// </summary>
    public class DSRDSRDayPeriod
    {
        /// <summary>
        /// Per-controller record of a day period, keyed by ID plus DSRID, like the other DSRDSR
        /// link tables.
        /// </summary>
        public DSRDSRDayPeriod()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRDayPeriod.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Only the two key columns are compared, so Status and the timestamps can differ between
        /// equal instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRDayPeriod;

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
        /// Example: ID 1 and DSRID 2 give (91+1)*7+2 = 646. Since the hash reads the keys, it
        /// changes if either key is reassigned.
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
