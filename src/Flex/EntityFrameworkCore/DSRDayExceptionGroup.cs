using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayExceptionGroup.
    /// </summary>
    public class DSRDayExceptionGroup
    {
        /// <summary>
        /// A named group of day exceptions. It has no Equals override, so two loaded instances
        /// compare by reference.
        /// </summary>
        public DSRDayExceptionGroup()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayExceptionGroup.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
