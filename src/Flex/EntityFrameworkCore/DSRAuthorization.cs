using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAuthorization.
    /// </summary>
    public class DSRAuthorization
    {
        /// <summary>
        /// AuthorizationType is set to 0 explicitly, which is the same value an int already has.
        /// The other ints, the DateTime fields and UniqueKey keep their defaults.
        /// </summary>
        public DSRAuthorization()
        {
            // Assigning a property here runs through the virtual setter, so any override in a
            // derived class sees this assignment.
            AuthorizationType = 0 ;
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRAuthorization.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRAuthorization.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column AuthorizationType of table dbo.DSRAuthorization.
        /// </summary>
        public virtual int AuthorizationType { get; set; } 
                
        /// <summary>
        /// Maps to column ScheduleID of table dbo.DSRAuthorization.
        /// </summary>
        public virtual int ScheduleID { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRAuthorization.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRAuthorization.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRAuthorization.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRAuthorization.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRAuthorization.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRAuthorization.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAuthorization.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
