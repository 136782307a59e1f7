using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAuthorizationUser.
    /// </summary>
    public class DSRAuthorizationUser
    {
        /// <summary>
        /// Status starts at 0, the same as the int default, so a new link row has Status 0 unless
        /// it is set.
        /// </summary>
        public DSRAuthorizationUser()
        {
            Status = 0 ;
        }

        /// <summary>
        /// Maps to column AuthorizationID of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual int AuthorizationID { get; set; } 
                
        /// <summary>
        /// Maps to column KeyCardID of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual int KeyCardID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAuthorizationUser.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// A KeyCardID is linked to an AuthorizationID. Status and the timestamps are left out of
        /// the comparison, so two rows differing only in Status are treated as the same link.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRAuthorizationUser;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AuthorizationID, compareTo.AuthorizationID))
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
        /// The hash uses the same keys as Equals. Reassigning a key while the row is held in a
        /// hashed collection makes it unreachable there. Example: AuthorizationID 1 and KeyCardID 2
        /// give 646.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AuthorizationID.GetHashCode();
            retValue = (retValue * 7) + KeyCardID.GetHashCode();
            return retValue;
        }
    }
}
