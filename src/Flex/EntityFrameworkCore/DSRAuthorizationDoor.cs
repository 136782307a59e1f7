using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAuthorizationDoor.
    /// </summary>
    public class DSRAuthorizationDoor
    {
        /// <summary>
        /// A link row between an authorization and an access point. Only the two IDs decide
        /// equality; CreateDate, LastChange and UniqueKey do not.
        /// </summary>
        public DSRAuthorizationDoor()
        {
        }

        /// <summary>
        /// Maps to column AuthorizationID of table dbo.DSRAuthorizationDoor.
        /// </summary>
        public virtual int AuthorizationID { get; set; } 
                
        /// <summary>
        /// Maps to column AccessPointID of table dbo.DSRAuthorizationDoor.
        /// </summary>
        public virtual int AccessPointID { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRAuthorizationDoor.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRAuthorizationDoor.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAuthorizationDoor.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// AuthorizationID and AccessPointID together form the identity, so adding the same
        /// authorization-door pair twice to a set keeps one entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRAuthorizationDoor;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AuthorizationID, compareTo.AuthorizationID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.AccessPointID, compareTo.AccessPointID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash covers the two link keys only. Example: AuthorizationID 4 and AccessPointID 9
        /// give (91+4)*7+9 = 674.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AuthorizationID.GetHashCode();
            retValue = (retValue * 7) + AccessPointID.GetHashCode();
            return retValue;
        }
    }
}
