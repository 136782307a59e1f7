using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDeviceCommand.
    /// </summary>
    public class DSRDeviceCommand
    {
        /// <summary>
        /// A catalogue entry for a device command. ParamType is free text describing the parameter.
        /// There is no Equals override, so instances compare by reference.
        /// </summary>
        public DSRDeviceCommand()
        {
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDeviceCommand.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRDeviceCommand.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column ParamType of table dbo.DSRDeviceCommand.
        /// </summary>
        public virtual string ParamType { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDeviceCommand.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
