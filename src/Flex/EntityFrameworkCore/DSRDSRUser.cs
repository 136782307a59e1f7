using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRUser.
    /// </summary>
    public class DSRDSRUser
    {
        /// <summary>
        /// Status starts at 0, the same as the int default. The link ties a KeyCardID to a
        /// controller.
        /// </summary>
        public DSRDSRUser()
        {
            Status = 0 ;
        }

        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRUser.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column KeyCardID of table dbo.DSRDSRUser.
        /// </summary>
        public virtual int KeyCardID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRUser.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRUser.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRUser.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRUser.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Equality uses DSRID and KeyCardID, so a card appears at most once per controller in a
        /// set, whatever its Status.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRUser;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.DSRID, compareTo.DSRID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.KeyCardID, compareTo.KeyCardID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Example: DSRID 1 and KeyCardID 100 give (91+1)*7+100 = 744.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + DSRID.GetHashCode();
            retValue = (retValue * 7) + KeyCardID.GetHashCode();
            return retValue;
        }
    }
}
