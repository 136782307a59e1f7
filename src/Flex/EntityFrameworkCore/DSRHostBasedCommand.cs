using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRHostBasedCommand.
    /// </summary>
    public class DSRHostBasedCommand
    {
        /// <summary>
        /// Maps an access point and a macro action to a DSRCommand number. DSRCommand and UniqueKey
        /// are not part of identity.
        /// </summary>
        public DSRHostBasedCommand()
        {
        }

        /// <summary>
        /// Maps to column AccessPointID of table dbo.DSRHostBasedCommand.
        /// </summary>
        public virtual int AccessPointID { get; set; } 
                
        /// <summary>
        /// Maps to column MacroID of table dbo.DSRHostBasedCommand.
        /// </summary>
        public virtual int MacroID { get; set; } 
                
        /// <summary>
        /// Maps to column MacroActionID of table dbo.DSRHostBasedCommand.
        /// </summary>
        public virtual int MacroActionID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRCommand of table dbo.DSRHostBasedCommand.
        /// </summary>
        public virtual int DSRCommand { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRHostBasedCommand.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                

        /// <summary>
        /// Equal when AccessPointID, MacroID and MacroActionID all match. Two rows with different
        /// DSRCommand values for the same triple are treated as the same row.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as DSRHostBasedCommand;

            if (compareTo == null)
            {
                return false;
            }

            if (!Object.Equals(this.AccessPointID, compareTo.AccessPointID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.MacroID, compareTo.MacroID))
            {
               return false; 
            }
            
            if (!Object.Equals(this.MacroActionID, compareTo.MacroActionID))
            {
               return false; 
            }
            
            return true;
        }

        /// <summary>
        /// Three-step fold in field order. Example: 1, 2, 3 gives ((91+1)*7+2)*7+3 = 4525.
        /// Reordering the fields changes the result, though equality is unaffected.
        /// </summary>
        public override int GetHashCode()
        {
            int retValue = 13;
            retValue = (retValue * 7) + AccessPointID.GetHashCode();
            retValue = (retValue * 7) + MacroID.GetHashCode();
            retValue = (retValue * 7) + MacroActionID.GetHashCode();
            return retValue;
        }
    }
}
