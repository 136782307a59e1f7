using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDayException.
    /// </summary>
    public class DSRDayException
    {
        /// <summary>
        /// The date is held as separate Year, Month and Day ints. Nothing here checks that they
        /// form a real date, so a value such as Month 13 is accepted unless validated elsewhere.
        /// </summary>
        public DSRDayException()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDayException.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRDayException.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRDayException.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDayException.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column Year of table dbo.DSRDayException.
        /// </summary>
        public virtual int Year { get; set; } 
                
        /// <summary>
        /// Maps to column Month of table dbo.DSRDayException.
        /// </summary>
        public virtual int Month { get; set; } 
                
        /// <summary>
        /// Maps to column Day of table dbo.DSRDayException.
        /// </summary>
        public virtual int Day { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDayException.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRDayException.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDayException.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRDayException.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDayException.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
