using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRTimeSchedule.
    /// </summary>
    public class DSRTimeSchedule
    {
        /// <summary>
        /// Status starts at 0, the same as the int default. The schedule's day periods and
        /// exception groups are attached through the two link tables, not through collections here.
        /// </summary>
        public DSRTimeSchedule()
        {
            // Because this assignment runs through the virtual property, a derived class that
            // overrides Status sees it during construction.
            Status = 0 ;
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRTimeSchedule.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
