using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.EngageAuditData.
    /// </summary>
    public class EngageAuditData
    {
        /// <summary>
        /// EventTypeIndex is nullable but is set to 0 here, so a new object carries 0 rather than
        /// null unless null is assigned.
        /// </summary>
        public EngageAuditData()
        {
            EventTypeIndex = 0 ;
        }

        /// <summary>
        /// Maps to column EventKey of table dbo.EngageAuditData.
        /// </summary>
        public virtual string EventKey { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.EngageAuditData.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column AuditType of table dbo.EngageAuditData.
        /// </summary>
        public virtual int AuditType { get; set; } 
                
        /// <summary>
        /// Maps to column EventTypeIndex of table dbo.EngageAuditData.
        /// </summary>
        public virtual int? EventTypeIndex { get; set; } 
                
    }

}
