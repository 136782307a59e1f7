using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSRAuthorization.
    /// </summary>
    public class DSRDSRAuthorization
    {
        /// <summary>
        /// Per-controller copy or state of an authorization, keyed by the pair of ID and DSRID
        /// rather than ID alone.
        /// </summary>
        public DSRDSRAuthorization()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRID of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual int DSRID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSRAuthorization.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Rows match on ID and DSRID only, so the same authorization on two controllers stays two
        /// distinct entries.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRDSRAuthorization;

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
        /// Example: ID 5 and DSRID 2 give (91+5)*7+2 = 674. The hash stays consistent with Equals
        /// because it reads the same two fields.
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
