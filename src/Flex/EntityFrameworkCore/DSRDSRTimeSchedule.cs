using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRTimeSchedule.
    /// </summary>
    public class DSRDSRTimeSchedule
    {
        /// <summary>
        /// Per-controller record of a time schedule. Unlike its sibling tables, it also carries
        /// CreateUser and LastChangeUser, but those do not affect identity.
        /// </summary>
        public DSRDSRTimeSchedule()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRTimeSchedule.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Identity is ID plus DSRID. Differences in the user or timestamp columns never make two
        /// rows unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRTimeSchedule;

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
        /// The hash matches the Equals fields. Example: ID 6 and DSRID 1 give (91+6)*7+1 = 680.
        /// Mutating ID or DSRID after adding the row to a HashSet leaves it under its old bucket.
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
