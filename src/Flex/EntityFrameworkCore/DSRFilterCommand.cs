using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRFilterCommand.
    /// </summary>
    public class DSRFilterCommand
    {
        /// <summary>
        /// Lookup row describing a filter command number. It has no Equals override, so instances
        /// compare by reference even when Cmd is the same.
        /// </summary>
        public DSRFilterCommand()
        {
        }

        /// <summary>
        /// Maps to column Cmd of table dbo.DSRFilterCommand.
        /// </summary>
        public virtual int Cmd { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRFilterCommand.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRFilterCommand.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
