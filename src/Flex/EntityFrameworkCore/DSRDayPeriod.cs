using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayPeriod.
    /// </summary>
    public class DSRDayPeriod
    {
        /// <summary>
        /// WeekDays is a single int rather than separate flags, so how the days are encoded is left
        /// to the code reading it. There is no Equals override, so equality is by reference.
        /// </summary>
        public DSRDayPeriod()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column WeekDays of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual int WeekDays { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayPeriod.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
