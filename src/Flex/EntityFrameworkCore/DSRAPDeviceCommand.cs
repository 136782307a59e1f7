using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRAPDeviceCommand.
    /// </summary>
    public class DSRAPDeviceCommand
    {
        /// <summary>
        /// A command row is identified by its access point and Cmd. Value and UniqueKey do not take
        /// part in identity.
        /// </summary>
        public DSRAPDeviceCommand()
        {
        }

        /// <summary>
        /// Maps to column AccessPointID of table dbo.DSRAPDeviceCommand.
        /// </summary>
        public virtual int AccessPointID { get; set; } 
                
        /// <summary>
        /// Maps to column Cmd of table dbo.DSRAPDeviceCommand.
        /// </summary>
        public virtual int Cmd { get; set; } 
                
        /// <summary>
        /// Maps to column Value of table dbo.DSRAPDeviceCommand.
        /// </summary>
        public virtual string Value { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRAPDeviceCommand.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Two rows with the same AccessPointID and Cmd are equal even if Value differs, so a set
        /// keeps only one value per command for each access point.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRAPDeviceCommand;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AccessPointID, compareTo.AccessPointID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.Cmd, compareTo.Cmd))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// The hash is built from the same two fields Equals compares. Example: AccessPointID 1 and
        /// Cmd 3 give (13*7+1)*7+3 = 647.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AccessPointID.GetHashCode();
            retValue = (retValue * 7) + Cmd.GetHashCode();
            return retValue;
        }
    }
}
